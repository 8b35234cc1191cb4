/*
 * Result-details view, exported through DryIoc's ExportEx. The injected
 * OptimizerResultDetailsViewModel becomes DataContext first, and then InitializeComponent loads
 * markup bound to that view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [ExportEx]
    public partial class OptimizerResultDetails : UserControl
    {
        public OptimizerResultDetails(OptimizerResultDetailsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
