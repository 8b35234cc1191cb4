/*
 * Welcome page variant that records each time it is shown and offers one command that opens the
 * VPN page. The command is built once in the constructor and runs ShowVpnIntroScreen. That method
 * reports the click and then asks the app command dispatcher, by command name, to show the page.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.UI.Common.AppCommands;
    using Dalrotia.Spotlight.UI.Common.Commands;
    using Dalrotia.Spotlight.UI.Common.Extensions;
    using Dalrotia.Spotlight.UI.Common.Navigation;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.Resources;
    using DryIocAttributes;
    using Serilog;

    [ExportEx]
    [Navigation]
    public class WelcomePageVpnViewModel : ViewModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<WelcomePageVpnViewModel>();
        private readonly IWelcomePageModel _welcomePageModel;
        private readonly IAppCommandsDispatcher _commandsDispatcher;

        public WelcomePageVpnViewModel(IWelcomePageModel welcomePageModel, IAppCommandsDispatcher commandsDispatcher)
        {
            _welcomePageModel = welcomePageModel;
            _commandsDispatcher = commandsDispatcher;
            ExploreCommand = new AsyncCommand(ShowVpnIntroScreen);
        }

        public ICommand ExploreCommand { get; } 

        public override void OnShowView(object previousViewModel)
        {
            _welcomePageModel.SavePageShownEvent();

            base.OnShowView(previousViewModel);
        }

        private async Task ShowVpnIntroScreen()
        {
            // Sent before dispatching, so the click is reported even if opening the page fails.
            TelemetryService.ButtonClick("show_vpn_page_from_vpn_welcome");
            try
            {
                await _commandsDispatcher.DispatchAsync("ShowVpnPageCommand");
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so the command's task completes without an
                // error.
                _logger.Error(e, "Failed to show VPN page");
            }
        }
    }
}
