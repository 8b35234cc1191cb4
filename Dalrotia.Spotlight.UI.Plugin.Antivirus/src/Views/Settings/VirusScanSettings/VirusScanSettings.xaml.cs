/*
 * Virus-scan settings view, exported through the Export attribute. The injected view model is set
 * as the DataContext before the XAML loads, so the initial bindings resolve against it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.VirusScanSettings;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.VirusScanSettings
{
    [Export]
    public partial class VirusScanSettings : UserControl
    {
        public VirusScanSettings(VirusScanSettingsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
          
        }
    }
}
