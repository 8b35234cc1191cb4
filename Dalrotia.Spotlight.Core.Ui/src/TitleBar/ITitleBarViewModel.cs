namespace Dalrotia.Spotlight.Core.Ui.TitleBar
{
    using System.ComponentModel;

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

    /// <summary>
    /// The title bar's parts, each with its own view model.
    /// </summary>
    public interface ITitleBarViewModel : IViewModel, INotifyPropertyChanged
    {
        IBackButtonViewModel BackButton { get; }

        ILogoViewModel Logo { get; }

        IBrandProductViewModel BrandProduct { get; }

        bool IsBeta { get; }

        IMyAccountMenuViewModel MyAccountMenu { get; }

        IFeedbackButtonViewModel FeedbackButton { get; }

        ISettingsButtonViewModel SettingsButton { get; }

        IHelpMenuViewModel HelpMenu { get; }

        IMinimizeButtonViewModel MinimizeButton { get; }

        IRestoreMaximizeButtonViewModel RestoreMaximizeButton { get; }

        ICloseButtonViewModel CloseButton { get; }

        bool IsWidgetRegionVisible { get; }
    }
}
