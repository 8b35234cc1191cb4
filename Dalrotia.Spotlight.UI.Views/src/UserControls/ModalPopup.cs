using System.Windows;
using System.Windows.Controls.Primitives;

namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    /// <summary>
    /// Popup around a dialog-like control; the control closes it by raising PopupToBeClosedEvent,
    /// which bubbles up to this popup.
    /// </summary>
    public class ModalPopup : Popup
    {
        public static readonly RoutedEvent PopupToBeClosedEvent =
            EventManager.RegisterRoutedEvent("PopupToBeClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ModalPopup));

        /// <summary>
        /// Raised as the popup closes on that event: its handlers run after the popup's own, which
        /// marks the event handled.
        /// </summary>
        public event RoutedEventHandler PopupToBeClosed
        {
            add => AddHandler(PopupToBeClosedEvent, value, true);
            remove => RemoveHandler(PopupToBeClosedEvent, value);
        }

        public ModalPopup()
        {
            AddHandler(PopupToBeClosedEvent, new RoutedEventHandler(OnPopupToBeClosed));
        }

        private void OnPopupToBeClosed(object sender, RoutedEventArgs e)
        {
            IsOpen = false;
            e.Handled = true;
        }
    }
}
