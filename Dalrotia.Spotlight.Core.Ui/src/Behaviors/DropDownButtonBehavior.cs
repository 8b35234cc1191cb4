/*
 * Turns a button into a drop-down: a click opens the button's ContextMenu directly below it, and
 * the usual right-click opening of that menu is suppressed. OnAttached and OnDetaching add and
 * remove the two routed handlers. The _isContextMenuOpen flag is set when the menu opens and
 * cleared by a Closed handler hooked for that opening, so a click while the menu is shown neither
 * reopens it nor adds another handler.
 */
using Microsoft.Xaml.Behaviors;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Dalrotia.Spotlight.Core.Ui.Behaviors
{
    /// <summary>
    /// This class implements the behavior for the drop down menu
    /// </summary>
    public class DropDownButtonBehavior : Behavior<Button>
    {
        private bool _isContextMenuOpen;

        protected override void OnAttached()
        {
            base.OnAttached();

            // Passing true registers for handled events too, so the click still opens the menu
            // when another handler has already marked it handled.
            AssociatedObject.AddHandler(
                ButtonBase.ClickEvent,
                new RoutedEventHandler(OnButtonClick),
                true);

            AssociatedObject.AddHandler(
                FrameworkElement.ContextMenuOpeningEvent,
                new RoutedEventHandler(OnContextMenuOpening),
                true);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.RemoveHandler(
                ButtonBase.ClickEvent,
                new RoutedEventHandler(OnButtonClick));

            AssociatedObject.RemoveHandler(
                FrameworkElement.ContextMenuOpeningEvent,
                new RoutedEventHandler(OnContextMenuOpening));
        }

        /// <summary>
        /// Marking the opening event handled stops the menu from appearing on right-click, so the
        /// click path is the only way it opens.
        /// </summary>
        private static void OnContextMenuOpening(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button) || button.ContextMenu is null ||
                _isContextMenuOpen)
            {
                return;
            }

            // The Closed handler is added on each opening and removes itself when the menu closes.
            button.ContextMenu.AddHandler(ContextMenu.ClosedEvent, new RoutedEventHandler(OnContextMenuClosed), true);
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.Placement = PlacementMode.Bottom;
            button.ContextMenu.IsOpen = true;

            _isContextMenuOpen = true;
        }

        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            _isContextMenuOpen = false;

            if (sender is ContextMenu contextMenu)
            {
                contextMenu.RemoveHandler(ContextMenu.ClosedEvent, new RoutedEventHandler(OnContextMenuClosed));
            }
        }
    }
}
