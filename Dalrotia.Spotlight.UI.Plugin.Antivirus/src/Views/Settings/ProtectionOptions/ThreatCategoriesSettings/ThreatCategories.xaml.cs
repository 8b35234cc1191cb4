/*
 * Confirmation content for restoring the threat-category defaults. Its close handler raises
 * ModalPopup.PopupToBeClosedEvent from this control, so an enclosing element that handles that
 * routed event can dismiss the popup.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Views.UserControls;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.ProtectionOptions.ThreatCategoriesSettings
{
    /// <summary>
    /// Interaction logic for ThreatCategoriesRestoreDefaultsConfirmation.xaml
    /// </summary>
    public partial class ThreatCategoriesRestoreDefaultsConfirmation : UserControl
    {
        public ThreatCategoriesRestoreDefaultsConfirmation()
        {
            InitializeComponent();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(ModalPopup.PopupToBeClosedEvent));
        }
    }
}
