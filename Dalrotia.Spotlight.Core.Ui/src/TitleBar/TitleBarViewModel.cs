/*
 * Top-level title bar view model that gathers the injected button and menu view models into
 * properties for the view to bind. It reads the beta flag from the download source once. It
 * follows the shared title bar model's actions to decide whether the widget region shows. Because
 * it is registered as a singleton, the child view models resolved for it are created once along
 * with it.
 */
using System;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.TitleBar.BackButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.BrandProduct;
using Dalrotia.Spotlight.Core.Ui.TitleBar.CloseButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.FeedbackButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.HelpMenu;
using Dalrotia.Spotlight.Core.Ui.TitleBar.Logo;
using Dalrotia.Spotlight.Core.Ui.TitleBar.MinimizeButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.MyAccountMenu;
using Dalrotia.Spotlight.Core.Ui.TitleBar.RestoreMaximizeButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.SettingsButton;
using Dalrotia.Spotlight.Common.Utils;
using System.Reactive.Linq;


namespace Dalrotia.Spotlight.Core.Ui.TitleBar
{
    public class TitleBarViewModel : DisposableViewModel, ITitleBarViewModel
    {
        private bool _isWidgetRegionVisible;

        public TitleBarViewModel(
            IBackButtonViewModel backButton,
            ILogoViewModel logo,
            IBrandProductViewModel brandProduct,
            IMyAccountMenuViewModel myAccountMenu,
            IFeedbackButtonViewModel feedbackButton,
            ISettingsButtonViewModel settingsButton,
            IHelpMenuViewModel helpMenu,
            IMinimizeButtonViewModel minimizeButton,
            IRestoreMaximizeButtonViewModel restoreMaximizeButton,
            ICloseButtonViewModel closeButton,
            ITitleBarModel model,
            IDownloadSource downloadSource
            )
        {
            // Children are stored as given and exposed read-only; the view reaches each button
            // through these properties.
            BackButton = backButton;
            Logo = logo;
            BrandProduct = brandProduct;
            MyAccountMenu = myAccountMenu;
            FeedbackButton = feedbackButton;
            SettingsButton = settingsButton;
            HelpMenu = helpMenu;
            MinimizeButton = minimizeButton;
            RestoreMaximizeButton = restoreMaximizeButton;
            CloseButton = closeButton;

            // Snapshot taken once, so a later change to IsBeta on the download source is not
            // reflected here.
            IsBeta = downloadSource.IsBeta;
            
            // Enum.HasFlag returns true only when every bit of Default is present in the new
            // value, so the widget region shows while the actions include all of Default's bits.
            AddAnchor(model.ActionsProperty.Subscribe(a => IsWidgetRegionVisible = a.HasFlag(TitleBarActions.Default)));
        }

        public IBackButtonViewModel BackButton { get; }

        public ILogoViewModel Logo { get; }

        public IBrandProductViewModel BrandProduct { get; }

        public bool IsBeta { get; }

        public IMyAccountMenuViewModel MyAccountMenu { get; }

        public IFeedbackButtonViewModel FeedbackButton { get; }

        public ISettingsButtonViewModel SettingsButton { get; }

        public IHelpMenuViewModel HelpMenu { get; }

        public IMinimizeButtonViewModel MinimizeButton { get; }

        public IRestoreMaximizeButtonViewModel RestoreMaximizeButton { get; }

        public ICloseButtonViewModel CloseButton { get; }

        /// <summary>
        /// Private setter: only the actions subscription changes it, and SetProperty raises
        /// PropertyChanged for the binding.
        /// </summary>
        public bool IsWidgetRegionVisible
        {
            get => _isWidgetRegionVisible;
            private set => SetProperty(ref _isWidgetRegionVisible, value);
        }
    }
}
