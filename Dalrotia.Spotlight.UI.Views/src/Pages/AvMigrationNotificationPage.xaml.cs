/*
 * Shows the AV migration notice, where hovering over each of three still images starts its
 * matching animated clip and hides the image. The clips loop, and they pause and resume with the
 * pointer. All three MediaFailed subscriptions set one shared flag, and once it is set every image
 * hover handler returns early, so the still images stay in view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    [ExportEx]
    [PageConfiguration(Core.Ui.TitleBar.TitleBarActions.LogoCenteredCloseButton, LeftMenuVisibility.Hide)]
    public partial class AvMigrationNotificationPage : UserControl
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(AvMigrationNotificationPage));

        /// <summary>
        /// Set by a failure in any of the three clips and never cleared, so one bad clip disables
        /// the swap for all three.
        /// </summary>
        private bool _mediaFailed;

        public AvMigrationNotificationPage(IAvMigrationNotificationPageViewModel dataContext)
        {
            this.DataContext = dataContext;
            // The DataContext is set first so bindings resolve during initialization; the clip
            // fields exist only after this call, so the subscriptions must follow it.
            this.InitializeComponent();

            this.webGif.MediaFailed += this.OnMediaFailed;
            this.scanGif.MediaFailed += this.OnMediaFailed;
            this.settingsGif.MediaFailed += this.OnMediaFailed;
        }

        private void OnMediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            this._mediaFailed = true;
            Logger.Error(e.ErrorException, "Failed loading features overview gifs.");
        }

        private void WebProtectionImage_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (this._mediaFailed)
            {
                return;
            }

            this.webGif.Play();
            // Hidden, unlike Collapsed, keeps the image's layout slot.
            this.webImage.Visibility = Visibility.Hidden;
        }

        private void ScansImage_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (this._mediaFailed)
            {
                return;
            }

            this.scanGif.Play();
            this.scanImage.Visibility = Visibility.Hidden;
        }

        private void SettingsImage_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (this._mediaFailed)
            {
                return;
            }

            this.settingsGif.Play();
            this.settingsImage.Visibility = Visibility.Hidden;
        }

        private void Gif_OnMediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement gif = (MediaElement)sender;
            // Manual mode lets the following Play and later Pause calls drive the clip, and
            // rewinding to 1 ms then playing again makes it loop.
            gif.LoadedBehavior = MediaState.Manual;
            gif.Position = TimeSpan.FromMilliseconds(1);
            gif.Play();
        }

        private void Gif_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ((MediaElement)sender).Play();
        }

        private void Gif_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ((MediaElement)sender).Pause();
        }
    }
}
