/*
 * Moves keyboard focus into a popup's child when it becomes visible, remembers the element that
 * had focus, and restores it when the popup closes. Escape closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Views.Behaviors
{
    public sealed class PopupFocusBehavior : Behavior<Popup>
    {
        private IInputElement? _lastFocusedElement;

        protected override void OnAttached()
        {
            base.OnAttached();

            // Keyboard.Focus only succeeds on a focusable element; Child must already be set when
            // the behavior attaches.
            AssociatedObject.Child.Focusable = true;
            AssociatedObject.Child.IsVisibleChanged += OnChildIsVisibleChanged;
            AssociatedObject.Closed += OnClosed;
            AssociatedObject.KeyDown += OnKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Child.IsVisibleChanged -= OnChildIsVisibleChanged;
            AssociatedObject.Closed -= OnClosed;
            AssociatedObject.KeyDown -= OnKeyDown;

            base.OnDetaching();
        }

        private void OnClosed(object? sender, EventArgs e)
        {
            if (_lastFocusedElement is null)
            {
                return;
            }

            // Focus is restored only if a prior element was recorded when the child became
            // visible.
            Keyboard.Focus(_lastFocusedElement);
            // Cleared so a later close without a new show does not refocus a stale element.
            _lastFocusedElement = null;
        }

        private void OnChildIsVisibleChanged(object o, DependencyPropertyChangedEventArgs ea)
        {
            if (!AssociatedObject.Child.IsVisible)
            {
                return;
            }

            // Recorded before focus moves, otherwise the child itself would be remembered.
            _lastFocusedElement = Keyboard.FocusedElement;
            Keyboard.Focus(AssociatedObject.Child);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
            {
                return;
            }

            // Setting IsOpen to false raises Closed, which restores the earlier focus.
            AssociatedObject.IsOpen = false;
        }
    }
}
