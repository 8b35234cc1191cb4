/*
 * Web-protection settings view, exported with the Reuse attribute. The injected view model is set
 * as the DataContext before InitializeComponent, so bindings created while the XAML loads find it.
 */
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection;
using DryIocAttributes;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.ProtectionOptions.WebProtection
{
    [Export]
    [Reuse]
    public partial class WebProtectionSettings : UserControl
    {
        public WebProtectionSettings(WebProtectionSettingsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
