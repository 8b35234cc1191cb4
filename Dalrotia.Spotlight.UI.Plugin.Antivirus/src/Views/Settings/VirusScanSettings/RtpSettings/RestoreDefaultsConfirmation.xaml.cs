/*
 * Confirmation content for restoring defaults under the RtpSettings views. Its close handler
 * raises ModalPopup.PopupToBeClosedEvent, so an enclosing element that handles that routed event
 * can dismiss the popup.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Views.UserControls;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.VirusScanSettings.RtpSettings
{
    /// <summary>
    /// Interaction logic for RestoreDefaultsConfirmation.xaml
    /// </summary>
    public partial class RestoreDefaultsConfirmation : UserControl
    {
        public RestoreDefaultsConfirmation()
        {
            InitializeComponent();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(ModalPopup.PopupToBeClosedEvent));
        }
    }
}
