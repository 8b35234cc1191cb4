/*
 * Describes the status banner on the scan result page: style, title, subtitle, a main button with
 * its command, and an optional link button that switches the app list filter. Everything except
 * the link text is fixed at construction, so a new state means building a new banner. Only
 * LinkButtonText raises change notifications, and it changes through SetFilterMode. The link
 * always names the other mode: while the list shows outdated apps it offers show all, and
 * otherwise it offers show outdated.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.StatusBanner
{
    public class StatusBannerViewModel : NotifyPropertyChangedBase
    {
        private string _linkButtonText;

        /// <summary>
        /// Gives an empty banner with every value null, used as a placeholder before any scan
        /// result exists.
        /// </summary>
        public StatusBannerViewModel()
        {
        }

        public StatusBannerViewModel(StatusBarStyle style, string title, string description, string buttonText, ICommand buttonCommand, AppsFilterMode filterMode, LinkButtonParameters link)
        {
            Style = style;
            Title = title;
            SubTitle = description;
            ButtonText = buttonText;
            ButtonCommand = buttonCommand;

            // Without link parameters, both link texts and the link command stay null, so
            // SetFilterMode sets LinkButtonText to null.
            if (link != null)
            {
                ShowAllActionText = link.ShowAllActionText;
                ShowOutdatedActionText = link.ShowOutdatedActionText;
                LinkButtonCommand = link.ActionCommand;
            }

            SetFilterMode(filterMode);
        }

        public StatusBarStyle Style { get; }

        public string Title { get; }

        public string SubTitle { get; }

        public string ButtonText { get; }

        public ICommand ButtonCommand { get; }

        public string LinkButtonText
        {
            get => _linkButtonText;
            set => SetProperty(ref _linkButtonText, value);
        }

        public ICommand LinkButtonCommand { get; }

        private string ShowAllActionText { get; }

        private string ShowOutdatedActionText { get; }

        /// <summary>
        /// Example: with the ShowOutdated filter the link reads the show-all text. With ShowAll, or
        /// any other mode, it reads the show-outdated text.
        /// </summary>
        public void SetFilterMode(AppsFilterMode filterMode) => LinkButtonText = filterMode == AppsFilterMode.ShowOutdated ? ShowAllActionText : ShowOutdatedActionText;

        /// <summary>
        /// Bundles the two link texts and their command, so the banner takes them as one optional
        /// argument.
        /// </summary>
        public class LinkButtonParameters
        {
            public LinkButtonParameters(string showAllActionText, string showOutdatedActionText, ICommand command)
            {
                ShowAllActionText = showAllActionText;
                ShowOutdatedActionText = showOutdatedActionText;
                ActionCommand = command;
            }

            public string ShowAllActionText { get; }

            public string ShowOutdatedActionText { get; }

            public ICommand ActionCommand { get; }
        }
    }
}
