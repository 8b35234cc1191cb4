using Dalrotia.Spotlight.Core.Ui.Foundation;
using DryIocAttributes;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    /// <summary>
    /// Interaction logic for dialog style
    /// </summary>
    [ExportEx]
    public partial class ModalDialogControl : ContainerControl
    {
        public ModalDialogControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Method to focus control on VisiblityChange of control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordBoxVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only an explicit change to false skips the focus. Any other new value, including
            // true, falls through to focusing the box.
            if (e.NewValue is bool val && val == false)
            {
                return;
            }
            var passwordBox = sender as PasswordBox;
            if (passwordBox == null)
            {
                return;
            }
            // Focus is moved when the box becomes visible, because a collapsed or hidden element
            // cannot take focus.
            passwordBox.Focus();
        }

        /// <summary>
        /// Method to focus control on Loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordBoxOnLoaded(object sender, RoutedEventArgs e)
        {
            var senderControl = sender as PasswordBox;

            if (senderControl == null)
            {
                return;
            }

            // Loaded can fire while the box is still collapsed. In that case focus is left to the
            // visibility handler.
            if (senderControl.IsVisible)
            {
                senderControl.Focus();
            }
        }
    }
}
