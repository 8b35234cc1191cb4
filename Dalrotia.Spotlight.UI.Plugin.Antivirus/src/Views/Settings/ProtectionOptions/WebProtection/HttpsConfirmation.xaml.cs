/*
 * HTTPS confirmation content for the web-protection settings. Its close handler raises
 * ModalPopup.PopupToBeClosedEvent from this control, so an enclosing element that handles that
 * routed event can close the popup.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Views.UserControls;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.ProtectionOptions.WebProtection
{
    /// <summary>
    /// Interaction logic for HttpsConfirmation.xaml
    /// </summary>
    public partial class HttpsConfirmation : UserControl
    {
        public HttpsConfirmation()
        {
            InitializeComponent();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(ModalPopup.PopupToBeClosedEvent));
        }
    }
}
