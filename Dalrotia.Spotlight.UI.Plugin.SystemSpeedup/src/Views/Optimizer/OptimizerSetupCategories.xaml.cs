/*
 * Hosts the optimizer category setup view. The constructor makes the given view model the
 * DataContext before the markup is initialized and bound.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [Export]
    public partial class OptimizerSetupCategories : UserControl
    {
        public OptimizerSetupCategories(OptimizerSetupCategoriesViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
