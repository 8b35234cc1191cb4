/*
 * Handles an activation of the Identity Assistant tile. Each time the command runs, it asks the
 * identity assistant logic which tile action applies. It then either opens the web dashboard or
 * navigates inside the app to the proxy view model.
 */
namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles
{
    using Dalrotia.Spotlight.Core.Ui.Navigation;
    using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
    using Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant;
    using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;
    using Prism.Commands;

    internal sealed class OpenIdentityAssistantCommand : DelegateCommand, IOpenIdentityAssistantCommand
    {
        public OpenIdentityAssistantCommand(
            IIdentityAssistantLogic identityAssistantLogic,
            INavigationService navigationService)
            : base(() =>
            {
                if (identityAssistantLogic.GetTileAction() == TileAction.Redirect)
                {
                    // Direct navigation without any user confirmation
                    identityAssistantLogic.OpenWebDashboard();
                }
                else
                {
                    // Every tile action other than Redirect ends up here.
                    navigationService.NavigateTo<IdentityAssistantProxyViewModel>();
                }
            })
        {
        }
    }
}
