/*
 * Lets an alert window be dragged on request from the alert API. The AlertWindowStyle dependency
 * property decides whether the behavior listens for the handler's DragMoveInvoked event. A style
 * with the Movable flag subscribes once, and any other style unsubscribes. When the event fires,
 * the window's native handle is sent a system move command. Detaching removes the subscription.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Microsoft.Xaml.Behaviors;
using Prism.Ioc;
using Serilog;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Alert;
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    [SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
    internal class NcpAlertDragMoveBehavior : Behavior<Window>
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<NcpAlertDragMoveBehavior>();

        private static class NativeMethods
        {
            /// <summary>
            /// Win32 message and command values passed to SendMessage in OnDragMove.
            /// </summary>
            public const uint WM_LBUTTONUP = 514;
            public const uint WM_SYSCOMMAND = 274;
            public const uint SC_MOUSEMOVE = 61458;

            [DllImport("user32.dll", EntryPoint = "SendMessage")]
            public static extern int SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
            public static extern bool ReleaseCapture();
        }

        public static readonly DependencyProperty AlertWindowStyleProperty = DependencyProperty.Register(
            nameof(AlertWindowStyle), typeof(AlertWindowStyle), typeof(NcpAlertDragMoveBehavior), new PropertyMetadata(AlertWindowStyle.None, OnWindowStyleChanged));

        public AlertWindowStyle AlertWindowStyle
        {
            get => (AlertWindowStyle)GetValue(AlertWindowStyleProperty);
            set => SetValue(AlertWindowStyleProperty, value);
        }

        /// <summary>
        /// Both services are resolved from the Prism container when the behavior is constructed, so
        /// the container must be set up before the behavior is created, for example from XAML.
        /// </summary>
        private readonly INcpAlertApiHandler _apiHandler = ContainerLocator.Current.Resolve<INcpAlertApiHandler>();
        private readonly IUiThreadDispatcher _dispatcher = ContainerLocator.Current.Resolve<IUiThreadDispatcher>();
        /// <summary>
        /// Prevents a second subscription. Going from Movable to Movable plus Pinned would
        /// otherwise attach OnDragMove twice and start two moves per request.
        /// </summary>
        private bool _isDragMoveTracked = false;

        protected override void OnDetaching()
        {
            _apiHandler.DragMoveInvoked -= OnDragMove;

            base.OnDetaching();
        }

        private static void OnWindowStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if(d is NcpAlertDragMoveBehavior behavior)
            {
                if(e.NewValue is AlertWindowStyle style)
                {
                    // This callback does not act on style changes made before the behavior is
                    // attached.
                    if(behavior.AssociatedObject != null)
                    {
                        Logger.Debug("Window Style Changed to {Style}", style);
                        behavior.SetupDragMove(style);
                    }
                }
            }
        }

        private void SetupDragMove(AlertWindowStyle style)
        {
            if(!style.HasFlag(AlertWindowStyle.Movable))
            {
                Logger.Verbose("The window is not setup to be movable, not tracking drag move event");
                // Removing a handler that is not subscribed does nothing, so this branch may run
                // repeatedly.
                _apiHandler.DragMoveInvoked -= OnDragMove;
                _isDragMoveTracked = false;
                return;
            }

            if(_isDragMoveTracked)
            {
                return;
            }

            Logger.Verbose("The window is setup to be movable, start tracking drag move event");
            _apiHandler.DragMoveInvoked += OnDragMove;
            _isDragMoveTracked = true;
        }

        private void OnDragMove(object? sender, EventArgs e)
        {
            _dispatcher.Invoke(() => 
            {
                IntPtr handle = new WindowInteropHelper(AssociatedObject).Handle;
                // Mouse capture is released first so the move command can take the mouse.
                // SendMessage waits until that command has been handled, and only then is the
                // button-up sent to the same window.
                NativeMethods.ReleaseCapture();
                NativeMethods.SendMessage(handle, NativeMethods.WM_SYSCOMMAND, (IntPtr)NativeMethods.SC_MOUSEMOVE, IntPtr.Zero);
                NativeMethods.SendMessage(handle, NativeMethods.WM_LBUTTONUP, IntPtr.Zero, IntPtr.Zero);
            });
        }
    }
}
