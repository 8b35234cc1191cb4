using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [ExportEx]
    public partial class OptimizerResultOverview : UserControl
    {
        public OptimizerResultOverview(OptimizerResultOverviewViewModel dataContext)
        {
            // The injected view model is set as DataContext before the XAML is loaded.
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
