/*
 * Hosts the optimizer scanning view. The injected view model is set as DataContext ahead of
 * InitializeComponent, so markup bindings find it.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [Export]
    public partial class OptimizerScanning : UserControl
    {
        public OptimizerScanning(OptimizerScanningViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
