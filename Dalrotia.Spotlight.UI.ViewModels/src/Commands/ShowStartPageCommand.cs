/*
 * Decides which start page to open, or what to do when there is none. ExecuteAsync first reads the
 * process command-line arguments through IEnvironment and stops at once if any requested action
 * says the start page should be skipped. Otherwise it asks IStartPageLogic for a start page type
 * based on the current user settings. A present type goes to NavigateToPage, which opens one page
 * view model per type. No type goes to HandleNoneStartPage, which closes the UI when it was shown
 * at logon and opens the dashboard otherwise. All of this runs synchronously, so the returned task
 * is already complete.
 */
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.StartPage;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    /// <summary>
    /// The DryIoc export attribute registers this class as one of the IAppCommand implementations,
    /// and Name identifies it among them.
    /// </summary>
    [ExportEx(typeof(IAppCommand))]
    public class ShowStartPageCommand : IAppCommand
    {
        private readonly INavigationService _navigationService;
        private readonly IStartPageLogic _startPageLogic;
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly ICurrentUserSettings _userSettings;
        private readonly IEnvironment _environment;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShowStartPageCommand>(Component.SystemTray);

        public ShowStartPageCommand(INavigationService navigationService, IStartPageLogic startPageLogic, ICommandLineArgs commandLineArgs, ICurrentUserSettings userSettings, IEnvironment environment)
        {
            _navigationService = navigationService;
            _startPageLogic = startPageLogic;
            _commandLineArgs = commandLineArgs;
            _userSettings = userSettings;
            _environment = environment;
        }

        public string Name => nameof(ShowStartPageCommand);

        public Task ExecuteAsync(string parameter)
        {
            // The skip check uses the raw arguments from IEnvironment, while the logon check in
            // HandleNoneStartPage uses ICommandLineArgs, so two sources of command-line state feed
            // this command.
            var actionIdsForSkipping = CommandLineActionDescriptor.FromArguments(_environment.GetCommandLineArgs());
            // One matching descriptor is enough to skip. If no descriptor reports
            // ShouldSkipStartPage, the start page logic runs.
            if (actionIdsForSkipping.Any(descriptor => descriptor.CommandLineActionId.ShouldSkipStartPage()))
            {
                _logger.Debug("Showing StartPage skipped");
                return Task.CompletedTask;
            }

            // The first delegate receives a present start page type. The second handles the case
            // without one.
            _startPageLogic
                .GetStartPageType(_userSettings)
                .Match(
                    NavigateToPage,
                    HandleNoneStartPage);
            // ExecuteAsync is not async, so an exception from NavigateToPage, such as the
            // ArgumentOutOfRangeException for an unmapped type, is thrown directly to the caller
            // rather than stored in the task.
            return Task.CompletedTask;
        }


        /// <summary>
        /// Maps each StartPageType to exactly one page view model. A new enum member needs its own
        /// case here, or it falls to the default branch and throws.
        /// </summary>
        private void NavigateToPage(StartPageType type)
        {
            _logger.Information("Showing start page {Type}", type);
            switch (type)
            {
                case StartPageType.Router:
                    _navigationService.NavigateTo<WelcomePageViewModel>();
                    break;
                case StartPageType.Sentinel:
                    _navigationService.NavigateTo<WelcomePageSwuViewModel>();
                    break;
                case StartPageType.Vpn:
                    _navigationService.NavigateTo<WelcomePageVpnViewModel>();
                    break;
                case StartPageType.Speedup:
                    _navigationService.NavigateTo<WelcomePageSpeedupViewModel>();
                    break;
                case StartPageType.ActivationCompleted:
                    _navigationService.NavigateTo<AfterInstallReminderPageViewModel>();
                    break;
                case StartPageType.ActivationCompletedSwu:
                    _navigationService.NavigateTo<SwuAfterInstallReminderPageViewModel>();
                    break;
                case StartPageType.LicenseReminder:
                    _navigationService.NavigateTo<WelcomePageReminderViewModel>();
                    break;
                case StartPageType.ActivateAVISec:
                    _navigationService.NavigateTo<WelcomePageActivateAvIsecViewModel>();
                    break;
                case StartPageType.DalrotiaSecureBrowser:
                    _navigationService.NavigateTo<WelcomePageDalrotiaSecureBrowserViewModel>();
                    break;
                case StartPageType.ProductUpdate:
                    _navigationService.NavigateTo<UpdateNotificationPageViewModel>();
                    break;
                case StartPageType.LightModeUpdate:
                    _navigationService.NavigateTo<LightModeNotificationPageViewModel>();
                    break;
                case StartPageType.Sha2Update:
                    _navigationService.NavigateTo<Sha2UpdateNotificationPageViewModel>();
                    break;
                case StartPageType.AvMigration:
                    _navigationService.NavigateTo<AvMigrationNotificationPageViewModel>();
                    break;
                case StartPageType.Reactivation:
                    _navigationService.NavigateTo<LoginToReactivateLicensePageViewModel>();
                    break;
                case StartPageType.Firewall:
                    _navigationService.NavigateTo<WelcomePageFirewallViewModel>();
                    break;
                case StartPageType.IdentityAssistant:
                    _navigationService.NavigateTo<IdentityAssistantNotificationPageViewModel>();
                    break;
                default:
                    // Any StartPageType value without a case above ends here, and the exception
                    // leaves ExecuteAsync.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }


        private void HandleNoneStartPage()
        {
            // When the app was started at logon and there is nothing to show, the window is closed
            // instead of opening the dashboard.
            if (_commandLineArgs.IsShownAtLogon())
            {
                _logger.Information("No start page, closing UI");
                // The null-conditional calls mean nothing happens, and nothing throws, when there
                // is no current application or no main window.
                Application.Current?.MainWindow?.Close();
            }
            else
            {
                _logger.Information("No start page, showing dashboard");
                _navigationService.NavigateToDashboard();
            }
        }
    }
}
