/*
 * Builds the status banner shown above the software updater's app list. Create maps each app to a
 * BannerState through ToBannerState, keeps the highest-ranked one, and then picks that state's
 * style, translated texts and main command. The commands are supplied by the caller, and this
 * factory only decides which one, if any, is attached to the banner. One link-button setup is
 * built per call and shared by most states. The factory holds no state besides the translation
 * manager, so each call depends only on its arguments.
 */
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.StatusBanner
{
    /// <summary>
    /// Registered with DryIoc as an implementation of IStatusBannerViewModelFactory; if that
    /// interface is already exported, this registration is appended without a key instead of
    /// replacing the existing one.
    /// </summary>
    [ExportEx(typeof(IStatusBannerViewModelFactory), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class StatusBannerViewModelFactory : IStatusBannerViewModelFactory
    {
        /// <summary>
        /// The source of every banner text: plain keys through Translate, the outdated title
        /// through TranslatePlural with the outdated count, and the scanned-apps line through
        /// TranslateFormat with the app count.
        /// </summary>
        private readonly ITranslationManager _translationManager;

        public StatusBannerViewModelFactory(ITranslationManager translationManager)
        {
            _translationManager = translationManager;
        }

        /// <summary>
        /// The passed-in commands are used selectively: rescanCommand for Outdated, UpdateSuccess
        /// and AllUpToDate, restartNowCommand for RestartRequired, and cancelCommand only for
        /// Updating when more than one app is updating. For example, an UpdatingCount of 1 gives no
        /// cancel button, while 3 attaches cancelCommand. UpdateFailed gets a warning style with
        /// empty texts and no command, and showAppsCommand only reaches the banner through the
        /// link.
        /// </summary>
        public StatusBannerViewModel Create(AppViewModelCollection apps, AppsFilterMode filterMode, ICommand rescanCommand, ICommand restartNowCommand, ICommand showAppsCommand, ICommand cancelCommand)
        {
            // The banner shows the highest-ranked state across all apps, so one app needing a
            // restart outranks any number of outdated ones; this relies on the declared order of
            // BannerState. With no apps, DefaultIfEmpty makes the result AllUpToDate.
            var state = apps.Select(ToBannerState)
                            .DefaultIfEmpty(BannerState.AllUpToDate)
                            .Max();

            // The link is clickable only if some app did not start as UpToDate, because a null
            // command is passed otherwise. Since InitialState is checked rather than the current
            // state, an app updated during this session still keeps the link available after every
            // app reports up to date.
            var outdatedLink = new StatusBannerViewModel.LinkButtonParameters(
                showAllActionText: _translationManager.Translate("SWUScanResultOverviewShowAllAction"),
                showOutdatedActionText: _translationManager.Translate("SWUScanResultOverviewShowOutdatedAction"),
                command: apps.Any(app => app.InitialState != AppWorkflowState.UpToDate) ? showAppsCommand : null);

            // Each case picks a style, texts and a main button. The Updating case drops the link
            // entirely, and any unlisted state falls back to an empty banner.
            return state switch
            {
                BannerState.Outdated => new StatusBannerViewModel(
                    style: StatusBarStyle.Warning,
                    title: _translationManager.TranslatePlural("SWUScanResultOverviewOutdatedTitleMany", apps.OutdatedCount),
                    description: _translationManager.TranslateFormat("SWUScanResultOverviewScannedApps", apps.Count),
                    buttonText: _translationManager.Translate("SWUScanResultOverviewRescanAction"),
                    buttonCommand: rescanCommand,
                    filterMode,
                    link: outdatedLink),

                BannerState.UpdateSuccess => new StatusBannerViewModel(
                    style: StatusBarStyle.Success,
                    title: _translationManager.Translate(apps.HasOutdatedApps ? "SWUScanResultOverviewSelectedUpToDateTitle" : "SWUScanResultOverviewAllUpToDateTitle"),
                    description: _translationManager.TranslateFormat("SWUScanResultOverviewScannedApps", apps.Count),
                    buttonText: _translationManager.Translate("SWUScanResultOverviewRescanAction"),
                    buttonCommand: rescanCommand,
                    filterMode,
                    link: outdatedLink),

                BannerState.AllUpToDate => new StatusBannerViewModel(
                    style: StatusBarStyle.Success,
                    title: _translationManager.Translate("SWUScanResultOverviewAllUpToDateTitle"),
                    description: string.Empty,
                    buttonText: _translationManager.Translate("SWUScanResultOverviewRescanAction"),
                    buttonCommand: rescanCommand,
                    filterMode,
                    link: outdatedLink),

                BannerState.UpdateFailed => new StatusBannerViewModel(
                    style: StatusBarStyle.Warning,
                    title: string.Empty,
                    description: string.Empty,
                    buttonText: string.Empty,
                    buttonCommand: null,
                    filterMode,
                    link: outdatedLink),

                BannerState.RestartRequired => new StatusBannerViewModel(
                    style: StatusBarStyle.ActionNeeded,
                    title: _translationManager.Translate("SWUScanResultOverviewRestartRequiredTitle"),
                    description: _translationManager.TranslateFormat("SWUScanResultOverviewScannedApps", apps.Count),
                    buttonText: _translationManager.Translate("SWUScanResultOverviewRestartNowAction"),
                    buttonCommand: restartNowCommand,
                    filterMode,
                    link: outdatedLink),
                BannerState.Updating => new StatusBannerViewModel(
                    style: StatusBarStyle.InProgress,
                    title: _translationManager.Translate("SWU_UpdateInProgress"),
                    description: string.Empty,
                    buttonText: _translationManager.Translate("Cancel"),
                    buttonCommand: apps.UpdatingCount <= 1 ? null : cancelCommand,
                    filterMode,
                    link: null),
                _ => new StatusBannerViewModel()
            };
        }

        /// <summary>
        /// Checks run in priority order, so an app that is both updating and needs a restart counts
        /// as RestartRequired. Reordering these lines changes which banner wins.
        /// </summary>
        private static BannerState ToBannerState(IAppViewModel app) =>
            app.IsRestartRequired ? BannerState.RestartRequired :
            app.IsUpdating ? BannerState.Updating :
            app.IsUpdatedInCurrentSession ? BannerState.UpdateSuccess :
            app.IsUpToDate == false ? BannerState.Outdated :
            BannerState.AllUpToDate;
    }
}
