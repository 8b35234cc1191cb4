/*
 * Progress view of the optimizer. The injected OptimizerOptimizingViewModel is set as DataContext
 * ahead of InitializeComponent, so bindings find it immediately.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [Export]
    public partial class OptimizerOptimizing : UserControl
    {
        public OptimizerOptimizing(OptimizerOptimizingViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
