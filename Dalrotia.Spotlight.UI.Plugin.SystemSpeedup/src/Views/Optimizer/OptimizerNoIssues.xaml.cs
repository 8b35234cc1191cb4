/*
 * Optimizer view for the no-issues case. Its constructor-injected view model is assigned as
 * DataContext before InitializeComponent loads the XAML that binds to it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [Export]
    public partial class OptimizerNoIssues : UserControl
    {
        public OptimizerNoIssues(OptimizerNoIssuesViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
