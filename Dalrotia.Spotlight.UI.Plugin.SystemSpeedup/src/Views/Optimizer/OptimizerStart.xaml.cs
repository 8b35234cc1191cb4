/*
 * Hosts the optimizer start view. The injected view model becomes DataContext first, and then
 * InitializeComponent loads the bound markup.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [Export]
    public partial class OptimizerStart : UserControl
    {
        public OptimizerStart(OptimizerStartViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
