/*
 * Handles the command-line action that activates the identity assistant. It first asks
 * IIdentityAssistantLogic which tile action applies. When that action is OpenPwmDashboard, it
 * opens the web dashboard and stops without parsing the parameter. Otherwise it parses the
 * parameter, navigates to the identity assistant proxy view with the intro page selected, and then
 * awaits the activator with the parsed options.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Commands
{
    [ExportEx(typeof(ICommandLineAction))]
    internal class ActivateIdentityAssistantCommand : ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly IIdentityAssistantLogic _identityAssistantLogic;
        private readonly IIdentityAssistantActivator _identityAssistantActivator;
        private readonly IAppCommandParameterParser _parser;

        public ActivateIdentityAssistantCommand(INavigationService navigationService,
            IIdentityAssistantLogic identityAssistantLogic,
            IIdentityAssistantActivator identityAssistantActivator, IAppCommandParameterParser parser)
        {
            _navigationService = navigationService;
            _identityAssistantLogic = identityAssistantLogic;
            _identityAssistantActivator = identityAssistantActivator;
            _parser = parser;
        }

        /// <summary>
        /// ActionId is the key that ties this class to the ActivateIdentityAssistant command-line
        /// action.
        /// </summary>
        public CommandLineActionId ActionId => CommandLineActionId.ActivateIdentityAssistant;

        public async Task ExecuteAsync(string parameter)
        {
            var identityAssistantAction = _identityAssistantLogic.GetTileAction();

            // The dashboard branch returns early, so the parser, navigation and activator are not
            // used in that case.
            if (identityAssistantAction == TileAction.OpenPwmDashboard)
            {
                _identityAssistantLogic.OpenWebDashboard();

                return;
            }

            var param = _parser.Parse(parameter);

            (_navigationService.NavigateTo<IdentityAssistantProxyViewModel>() as ProxyViewModel)
                ?.SetActivePage<IdentityAssistantIntroViewModel>();

            // Activation still runs if NavigateTo does not return a ProxyViewModel; in that case
            // the intro page is never selected.
            await _identityAssistantActivator.ActivateAsync(param.Options);
        }
    }
}
