/*
 * Startup-specific result-details view. Its constructor-injected view model is set as DataContext
 * before InitializeComponent, so every XAML binding resolves against it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [Export]
    public partial class OptimizerResultDetailsStartup : UserControl
    {
        public OptimizerResultDetailsStartup(OptimizerResultDetailsStartupViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
