/*
 * Exported view that takes the scan result view model from the container and sets it as data
 * context before loading its markup.
 */
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Views
{
    [ExportEx]
    public partial class DriverUpdaterScanResult
    {
        public DriverUpdaterScanResult(DriverUpdaterScanResultViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
