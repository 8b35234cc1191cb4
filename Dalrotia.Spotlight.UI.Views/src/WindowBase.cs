using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;
using Dalrotia.Spotlight.UI.Common.WinApi;
using Forms = System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.Views
{
    public class WindowBase : Window
    {
        private double _lastWidth;
        private bool _dragOn;

        private readonly WindowChrome _windowChrome = new WindowChrome
                                                      {
                                                          CaptionHeight = 0,
                                                          CornerRadius = new CornerRadius(0),
                                                          ResizeBorderThickness = new Thickness(5),
                                                          GlassFrameThickness = new Thickness(0, 0, 0, 1),
                                                          UseAeroCaptionButtons = false
                                                      };
        private readonly WindowSizingHelper _windowSizingHelper = new WindowSizingHelper();

        private bool _firstSetupWindowsStyle = true;

        public WindowBase()
        {
            // Records the initial width used to place the window when it is dragged out of the
            // maximized state.
            this._lastWidth = Width;
        }

        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetupWindowStyle();
            AttachMouseEvents();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            _windowSizingHelper.Register(this);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // A cancelled close keeps the window alive, so the sizing helper stays registered.
            if (!e.Cancel)
            {
                _windowSizingHelper.Unregister();
            }
        }

        protected virtual void AttachMouseEvents()
        {
        }

        private void SetupWindowStyle()
        {
            // Chrome is attached only once even if SetupWindowStyle runs again.
            if (_firstSetupWindowsStyle)
            {
                _firstSetupWindowsStyle = false;
                WindowChrome.SetWindowChrome(this, _windowChrome);
            }

            if (Environment.OSVersion.Version.Major < 10)
            {
                // for windows 7 - 8.1, when windows is in normal state, we need to add a border line to the app
                // otherwise, is is an extra 1px transparent place on left and up for app (now have a 1px white border) 
                BorderThickness = WindowState == WindowState.Normal ? new Thickness(1.0) : new Thickness(0.0);
            }
        }

        public void TitleAreaOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                RestoreWindow(e);
            }
            else
            {
                this._dragOn = true;
            }
        }

        public void TitleAreaOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e) 
        {
            if (this._dragOn)
            {
                // Width after a drag is remembered so a later restore-by-drag can centre the
                // window on the cursor.
                this._lastWidth = Width;
            }
            this._dragOn = false;
        }

        public void TitleAreaOnMouseMove(object sender, MouseEventArgs e)
        {
            if (!this._dragOn || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Dragging a maximized window first restores it, placed so the cursor stays within the
            // restored width.
            if (WindowState == WindowState.Maximized)
            {
                var mousePosition = Forms.Cursor.Position;
                var mouseCurrentScreen = Forms.Screen.FromPoint(mousePosition);

                // Set the Y coordinate (Height) of Window respectivly to current screen.
                this.Top = this.GetTopOnMouseMove(mouseCurrentScreen);

                // Set the X coordinate (Width) of the Window respectivly to current screen.
                if (mousePosition.X - mouseCurrentScreen.Bounds.X < this._lastWidth / 2)
                {
                    this.Left = mouseCurrentScreen.Bounds.X;
                }
                else if (mouseCurrentScreen.Bounds.X + mouseCurrentScreen.Bounds.Width - mousePosition.X < this._lastWidth / 2)
                {
                    this.Left = mouseCurrentScreen.Bounds.X + mouseCurrentScreen.Bounds.Width - this._lastWidth;
                }
                else
                {
                    this.Left = mousePosition.X - this._lastWidth / 2;
                }
                // Restore Window.
                RestoreWindow(e);
            }

            // Calling DragMove before calling RestoreWindow in "if" block
            // resulting mouse pointer to stuck on the Edge of the Window.
            // So calling it after calling restore window which brings Window to mouse move.
            DragMove();
        }

        /// <summary>
        /// Toggles between normal and maximized; any other state, such as minimized, becomes
        /// normal.
        /// </summary>
        public void RestoreWindow(RoutedEventArgs e)
        {
            WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
        }

        private double GetTopOnMouseMove(Forms.Screen screen)
            => screen.Bounds.Top;
    }
}
