/*
 * Result-categories view, exported through the DryIoc ExportEx attribute. It takes its view model
 * by constructor and sets it as DataContext before InitializeComponent builds the bound XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [ExportEx]
    public partial class OptimizerResultCategories : UserControl
    {
        public OptimizerResultCategories(OptimizerResultCategoriesViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
