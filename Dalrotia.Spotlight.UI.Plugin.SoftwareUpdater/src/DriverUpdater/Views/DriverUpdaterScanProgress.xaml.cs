/*
 * Exported view whose constructor assigns the injected scan progress view model as data context,
 * then loads its XAML.
 */
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Views
{
    [ExportEx]
    public partial class DriverUpdaterScanProgress
    {
        public DriverUpdaterScanProgress(DriverUpdaterScanProgressViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
