/*
 * Disposes the view model of a window's content once the window closes. On Closed, if Content is a
 * FrameworkElement whose DataContext implements IDisposable, that DataContext is disposed. Any
 * other content is left alone, and detaching removes the handler.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Behaviors
{
    public sealed class DisposeContentOnCloseBehavior : Behavior<System.Windows.Window>
    {
        protected override void OnAttached()
        {
            AssociatedObject.Closed += DisposeDataContext;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Closed -= DisposeDataContext;
        }

        private void DisposeDataContext(object sender, EventArgs eventArgs)
        {
            if (AssociatedObject.Content is FrameworkElement element &&
                element.DataContext is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
