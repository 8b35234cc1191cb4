/*
 * Builds the title-bar help menu from popup items whose commands either send a button-click
 * telemetry event and then act (select a main-menu tab or open help) or dispatch an app command.
 * The item list is built once in the constructor, and the beta item is appended last. Visibility
 * is recomputed each time the title-bar actions value is pushed, and both that subscription and
 * the items are tied to this view model's lifetime.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.Core.Ui.TitleBar.HelpMenu;
using Dalrotia.Spotlight.Core.Ui.TitleBar.Popup;
using Dalrotia.Spotlight.Core.Ui.Telemetry;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu;
using DryIocAttributes;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.TitleBar
{
    /// <summary>
    /// Builds the title-bar help menu: About, Help and Support, plus a Beta information item for
    /// beta downloads. Its visibility follows the HelpMenu title-bar flag.
    /// </summary>
    [ExportEx(typeof(IHelpMenuViewModel))]
    public class HelpMenuViewModel : DisposableViewModel, IHelpMenuViewModel
    {
        /// <summary>
        /// Read only by SendTelemetry, which the About, Help and Beta items share for their click
        /// events.
        /// </summary>
        private readonly ITelemetry _telemetry;

        private bool _isVisible;

        public HelpMenuViewModel(ITaskRunner taskRunner, ITranslator translator, IAppCommandsDispatcher appCommands, IMainMenuViewModel mainMenu,
            IProductUrlManager productUrlManager, ITitleBarModel titleBarModel, ITelemetry telemetry, IDownloadSource downloadSource)
        {
            _telemetry = telemetry;
            // Every item uses a run-once command, so repeated clicks while one is running do not
            // repeat the action.
            Items = new ObservableCollection<PopupItemViewModel>
            {
                new PopupItemViewModel(translator)
                {
                    LocId = "NavAboutBtnLabel",
                    Command = new InvokeOnceDelegateCommand(() =>
                    {
                        // Telemetry goes out before the tab switch, so the click is recorded even
                        // if selecting the tab throws.
                        SendTelemetry("window_about");
                        mainMenu.SelectTab(Category.AboutTab);
                    }),
                    HasSeparator = false
                },
                new PopupItemViewModel(translator)
                {
                    LocId = "NavHelpBtnLabel",
                    Command = new InvokeOnceDelegateCommand(() =>
                    {
                        SendTelemetry("window_help");
                        productUrlManager.OpenHelp();
                    })
                },
                new PopupItemViewModel(translator)
                {
                    LocId = "NavSupportBtnLabel",
                    Command = new InvokeOnceAsyncCommand(taskRunner, () =>
                        appCommands.DispatchAsync("ShowSupportPageCommand"))
                }
            };

            // IsBeta is read only here, so a later change to it does not add or remove the beta
            // item.
            if (downloadSource.IsBeta)
            {
                // The beta item has fixed English text instead of a LocId, and it gets a separator
                // above it.
                Items.Add(new PopupItemViewModel(translator)
                {
                    CustomText = "Beta information",
                    Command = new InvokeOnceDelegateCommand(() =>
                    {
                        SendTelemetry("window_betaInformation");
                        mainMenu.SelectTab(Category.BetaInformationTab);
                    }),
                    HasSeparator = true
                });
            }

            // HasFlag is true whenever the HelpMenu bit is set, whatever other action flags come
            // with it, so the menu stays visible while HelpMenu is combined with other actions.
            AddAnchor(titleBarModel.ActionsProperty.Subscribe((TitleBarActions a) => { IsVisible = a.HasFlag(TitleBarActions.HelpMenu); }));

            // The items are anchored so that they are disposed together with this menu.
            AddAnchors(Items);
        }

        public ObservableCollection<PopupItemViewModel> Items { get; }

        public bool IsVisible
        {
            get { return _isVisible; }
            // Only the ActionsProperty subscription writes this, so binding cannot override the
            // flag-driven visibility.
            private set { SetProperty(ref _isVisible, value); }
        }

        private void SendTelemetry(string buttonName)
        {
            // The event name is the ButtonClick enum's description, and the button name is
            // attached as its single property before the event is sent.
            _telemetry.CreateEvent(TelemetryEvent.ButtonClick.GetDescription())
                .WithProperty(TelemetryProperties.ButtonClick(buttonName))
                .Send();
        }
    }
}
