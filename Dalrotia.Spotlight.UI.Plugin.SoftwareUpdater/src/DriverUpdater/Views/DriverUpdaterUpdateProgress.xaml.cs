/*
 * Code-behind for the driver update progress view, which receives its view model through the
 * constructor and uses it as its DataContext.
 */
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels;

using DryIocAttributes;

using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Views
{
    [ExportEx]
    public partial class DriverUpdaterUpdateProgress : UserControl
    {
        public DriverUpdaterUpdateProgress(DriverUpdaterUpdateProgressViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
