/*
 * Marks the tunnelling PreviewMouseRightButtonDown as handled on the attached element. This also
 * keeps the bubbling MouseRightButtonDown from reaching regular handlers on the element and its
 * ancestors.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Behaviors
{
    internal sealed class PreventSelectionOnRightClickBehavior : Behavior<UIElement>
    {
        protected override void OnAttached() => AssociatedObject.PreviewMouseRightButtonDown += OnRightClick;

        protected override void OnDetaching() => AssociatedObject.PreviewMouseRightButtonDown -= OnRightClick;

        private static void OnRightClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
