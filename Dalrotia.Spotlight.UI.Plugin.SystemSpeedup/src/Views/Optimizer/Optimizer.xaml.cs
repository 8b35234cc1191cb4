/*
 * Optimizer view that receives its view model from the container and sets it as DataContext before
 * InitializeComponent, so XAML bindings resolve against it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [Export]
    public partial class Optimizer : UserControl
    {
        public Optimizer(OptimizerViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
