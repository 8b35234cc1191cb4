/*
 * Places and sizes an alert window within the primary screen's work area from a bound
 * NcpAlertPosition. When WindowPosition changes while the behavior is attached, SetWindowPosition
 * passes the value through ConvertToDevice and computes the top-left corner for the requested
 * anchor. It then assigns Left, Top, Width and Height. Corner anchors keep a fixed margin from the
 * work area edges, while Center splits the free space evenly.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Xaml.Behaviors;
using Serilog;
using System;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    [SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
    internal sealed class NcpAlertPositionBehavior : Behavior<Window>
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<NcpAlertPositionBehavior>();

        // These 2 constants are the device independent pixels around the edge of the screen
        private const double HorizontalMargin = 20;
        private const double VerticalMargin = 16;

        public static readonly DependencyProperty WindowPositionProperty = DependencyProperty.Register(
            nameof(WindowPosition), typeof(NcpAlertPosition), typeof(NcpAlertPositionBehavior), new PropertyMetadata(null, OnWindowPositionChanged));

        public NcpAlertPosition? WindowPosition
        {
            get => (NcpAlertPosition?)GetValue(WindowPositionProperty);
            set => SetValue(WindowPositionProperty, value);
        }

        private static void OnWindowPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if(d is NcpAlertPositionBehavior behavior)
            {
                if(e.NewValue is NcpAlertPosition position)
                {
                    // This callback does not apply a position that was set before the behavior is
                    // attached.
                    if(behavior.AssociatedObject != null)
                    {
                        Logger.Debug("Window Position Changed {Position}", position);
                        behavior.SetWindowPosition(position);
                    }
                }
            }
        }

        /// <summary>
        /// Size and corner stay in device independent pixels when the offsets are worked out, so
        /// margins stay in the same units as the size.
        /// </summary>
        private void SetWindowPosition(NcpAlertPosition positionIndependent)
        {
            var window = AssociatedObject;
            var position = ConvertToDevice(positionIndependent, window);

            (double left, double top) = CalculateWindowPosition(position);
            // Left and Top are set before Width and Height; the offsets were computed from the
            // same size that is assigned next.
            window.Left = left;
            window.Top = top;
            window.Width = position.Width;
            window.Height = position.Height;
            Logger.Debug("NCP SetWindowPosition {Position}", position);
        }

        /// <summary>
        /// Reads the DPI scale only for logging and returns the position unchanged on every path,
        /// including when GetDpi throws.
        /// </summary>
        private NcpAlertPosition ConvertToDevice(NcpAlertPosition independentPosition, Window window)
        {
            try
            {
                DpiScale dpi = VisualTreeHelper.GetDpi(window);
                // Window sizes are device independent, so the size is used as given at any scaling.
                Logger.Verbose("Window DPI scale {ScaleX} {ScaleY}", dpi.DpiScaleX, dpi.DpiScaleY);
                return independentPosition;
            }
            catch(Exception e)
            {
                Logger.Error(e, "Failed to convert to device");
            }
            return independentPosition;
        }

        private static (double left, double top) CalculateWindowPosition(NcpAlertPosition position)
        {
            // SystemParameters.WorkArea is the primary display's area minus the taskbar, in device
            // independent pixels.
            Rect workArea = SystemParameters.WorkArea;
            double left, top;

            // With a work area ending at Right 1920 and Bottom 1040 and a 300 by 500 alert,
            // BottomRight gives left 1920-300-20 = 1600 and top 1040-500-16 = 524. Center gives
            // left 810 and top 270.
            switch(position.Position)
            {
                case NcpAlertApiEnums.Position.Center:
                    // Center uses no margin and measures only from Right and Bottom.
                    left = (workArea.Right - position.Width) / 2;
                    top = (workArea.Bottom - position.Height) / 2;
                    break;
                case NcpAlertApiEnums.Position.TopLeft:
                    left = HorizontalMargin;
                    top = VerticalMargin;
                    break;
                case NcpAlertApiEnums.Position.TopRight:
                    left = workArea.Right - position.Width - HorizontalMargin;
                    top = VerticalMargin;
                    break;
                case NcpAlertApiEnums.Position.BottomLeft:
                    left = HorizontalMargin;
                    top = workArea.Bottom - position.Height - VerticalMargin;
                    break;
                // Any Position value not listed lands here, matching the BottomRight default of
                // TranslatePosition.
                default: // Bottom Right
                    left = workArea.Right - position.Width - HorizontalMargin;
                    top = workArea.Bottom - position.Height - VerticalMargin;
                    break;
            }

            Logger.Verbose("CalculateWindowPosition {Position} {Left} {Top}", position, left, top);
            return (left, top);
        }
    }
}
