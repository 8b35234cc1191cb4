/*
 * An app command named OpenIdentityAssistantUpsellCommand that navigates to the identity assistant
 * proxy view and completes at once. Unlike the activation command, it ignores its parameter and
 * selects no page inside the proxy.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant
{
    internal sealed class OpenIdentityAssistantUpsellCommand : IAppCommand
    {
        private readonly INavigationService _navigationService;

        public string Name => "OpenIdentityAssistantUpsellCommand";

        public OpenIdentityAssistantUpsellCommand(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public Task ExecuteAsync(string parameter)
        {
            // The navigation result is discarded.
            _navigationService.NavigateTo<IdentityAssistantProxyViewModel>();

            return Task.CompletedTask;
        }
    }
}
