/*
 * Done screen of the optimizer. The injected OptimizerDoneViewModel becomes the DataContext first,
 * and then InitializeComponent builds the markup bound to it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [Export]
    public partial class OptimizerDone : UserControl
    {
        public OptimizerDone(OptimizerDoneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
