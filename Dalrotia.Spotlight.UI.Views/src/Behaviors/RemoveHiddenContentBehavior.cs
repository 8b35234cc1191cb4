/*
 * Removes a user control's content while it is hidden and puts it back when it becomes visible, so
 * hidden content is taken out of the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Views.Behaviors
{
    public sealed class RemoveHiddenContentBehavior : Behavior<UserControl>
    {
        private object? _content;

        protected override void OnAttached()
        {
            AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not bool isVisible)
            {
                return;
            }

            // A show before any hide finds _content null and changes nothing.
            if (isVisible && _content is not null)
            {
                AssociatedObject.Content = _content;
            }
            else if (!isVisible)
            {
                // Each hide overwrites the saved content with whatever is current, so content
                // replaced while visible is what gets restored.
                _content = AssociatedObject.Content;
                AssociatedObject.Content = null;
            }
        }
    }
}
