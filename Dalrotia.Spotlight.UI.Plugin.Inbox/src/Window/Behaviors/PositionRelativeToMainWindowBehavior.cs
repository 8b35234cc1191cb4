/*
 * At attach time, places the attached window offset by 40 to the right of and below the
 * application's main window. When an offset position would pass the right or bottom edge of the
 * working area of the main window's screen, it is pulled back.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Dalrotia.Functional;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Behaviors
{
    public sealed class PositionRelativeToMainWindowBehavior : Behavior<System.Windows.Window>
    {
        private const double LeftOffset = 40;
        private const double TopOffset = 40;

        protected override void OnAttached()
        {
            System.Windows.Application app = System.Windows.Application.Current;
            if (app is null)
            {
                // Without an application object there is no main window to measure from, so the
                // window keeps its own placement.
                return;
            }

            app.MainWindow.AsMaybe().MatchSome(
                mainWindow =>
                {
                    IntPtr handle = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
                    Rectangle workingArea = Screen.FromHandle(handle).WorkingArea;

                    double left = mainWindow.Left + LeftOffset;
                    if (left > workingArea.Right)
                    {
                        // For example, with the main window Left at 1900 and a working-area Right
                        // of 1920, 1940 passes the edge, so left becomes min(1900, 1920) - 40 =
                        // 1860.
                        left = Math.Min(mainWindow.Left, workingArea.Right) - LeftOffset;
                    }

                    double top = mainWindow.Top + TopOffset;
                    if (top > workingArea.Bottom)
                    {
                        top = Math.Min(mainWindow.Top, workingArea.Bottom) - TopOffset;
                    }

                    AssociatedObject.Left = left;
                    AssociatedObject.Top = top;
                });
        }
    }
}
