/*
 * Hooks the window's Win32 message processing once its handle exists. The message in
 * QueryEndSessionMessage shuts the application down, and the one in ActivateWindowMessage restores
 * and activates the window.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Views.Behaviors
{
    internal sealed class HandleWindowMessagesBehavior : Behavior<Window>
    {
        private const int QueryEndSessionMessage = 0x0011;
        private const int ActivateWindowMessage = 0x0401;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SourceInitialized += OnSourceInitialized;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SourceInitialized -= OnSourceInitialized;

            base.OnDetaching();
        }

        /// <summary>
        /// The window handle exists only once SourceInitialized fires, so the hook is added here
        /// rather than in OnAttached.
        /// </summary>
        private void OnSourceInitialized(object? sender, EventArgs e)
        {
            var windowHandle = new WindowInteropHelper(AssociatedObject).Handle;

            if (windowHandle != IntPtr.Zero)
            {
                HwndSource.FromHwnd(windowHandle)
                          ?.AddHook(WindowProc);
            }
        }

        private IntPtr WindowProc(
            IntPtr hwnd,
            int msg,
            nint wParam,
            IntPtr lParam,
            ref bool handled)
        {
            switch (msg)
            {
                case QueryEndSessionMessage:
                    Application.Current?.Shutdown();
                    break;
                case ActivateWindowMessage:
                    AssociatedObject.WindowState = WindowState.Normal;
                    AssociatedObject.Activate();
                    break;
            }

            // handled stays false and zero is returned, so both messages still reach default
            // processing.
            return IntPtr.Zero;
        }
    }
}
