/*
 * Settings view for the identity assistant; the injected view model is set as DataContext before
 * InitializeComponent, so bindings resolve against it when the XAML loads.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels.Settings;
using Dalrotia.Spotlight.UI.Styles.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Views.Settings
{
    [Export]
    public partial class IdentityAssistantSettings : ContainerControl
    {
        public IdentityAssistantSettings(IdentityAssistantSettingsViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
