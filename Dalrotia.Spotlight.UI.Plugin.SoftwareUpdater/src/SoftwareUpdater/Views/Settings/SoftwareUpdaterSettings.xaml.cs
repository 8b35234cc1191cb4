/*
 * Settings view for the software updater, created with its view model injected by the container.
 */
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views.Settings
{
    [Export]
    [TransientReuse]
    public partial class SoftwareUpdaterSettings : UserControl
    {
        public SoftwareUpdaterSettings(SoftwareUpdaterSettingsViewModel dataContext)
        {
            // Set before the XAML loads, so elements built by InitializeComponent inherit it.
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
