/*
 * Applies an AlertWindowStyle flag set to the attached window whenever the bound style changes.
 * Pinned decides whether the window stays topmost. PreAppTaskBar shows the window in the taskbar,
 * allows minimizing and calls the hider's ShowInAltTab. Without PreAppTaskBar, the window leaves
 * the taskbar, cannot be resized, and HideFromAltTab is called.
 */
using Dalrotia.Oxygen.Ncp.Bridge.Api.Alert;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Microsoft.Xaml.Behaviors;
using Serilog;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    [SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
    internal sealed class NcpAlertWindowStyleBehavior : Behavior<Window>
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<NcpAlertWindowStyleBehavior>();

        public static readonly DependencyProperty AlertWindowStyleProperty = DependencyProperty.Register(
            nameof(AlertWindowStyle), typeof(AlertWindowStyle), typeof(NcpAlertWindowStyleBehavior), new PropertyMetadata(AlertWindowStyle.None, OnWindowStyleChanged));

        /// <summary>
        /// Created directly rather than resolved from the container, one per behavior instance.
        /// </summary>
        private readonly ITaskBarHider _taskBarHider = new TaskBarHider();

        private static void OnWindowStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NcpAlertWindowStyleBehavior behavior)
            {
                if (e.NewValue is AlertWindowStyle style)
                {
                    // The style is applied only while attached; this callback ignores a style set
                    // earlier.
                    if (behavior.AssociatedObject != null)
                    {
                        Logger.Debug("Window Style Changed to {Style}", style);
                        behavior.SetWindowStyle(style);
                    }
                }
            }
        }

        public AlertWindowStyle AlertWindowStyle
        {
            get => (AlertWindowStyle)GetValue(AlertWindowStyleProperty);
            set => SetValue(AlertWindowStyleProperty, value);
        }

        private void SetWindowStyle(AlertWindowStyle style)
        {
            Window window = AssociatedObject;
            // Every call sets all four window properties, so removing a flag undoes its effect.
            // For example, None clears Topmost and takes the window off the taskbar.
            window.Topmost = style.HasFlag(AlertWindowStyle.Pinned);

            if (style.HasFlag(AlertWindowStyle.PreAppTaskBar))
            {
                _taskBarHider.ShowInAltTab(window);
            }
            else
            {
                _taskBarHider.HideFromAltTab(window);
            }

            window.ShowInTaskbar = style.HasFlag(AlertWindowStyle.PreAppTaskBar);
            window.ResizeMode = style.HasFlag(AlertWindowStyle.PreAppTaskBar) ? ResizeMode.CanMinimize : ResizeMode.NoResize;
        }
    }
}
