/*
 * Command behind the software updater tile: executing it navigates to the software updater proxy
 * view and then asks the workflow to show its current state.
 */
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Tiles
{
    internal sealed class OpenIntegratedSwuCommand : DelegateCommand, IOpenIntegratedSwuCommand
    {
        public OpenIntegratedSwuCommand(INavigationService navigationService, ISoftwareUpdaterWorkflow workflow)
            : base(() =>
            {
                navigationService.NavigateTo<SoftwareUpdaterProxyViewModel>();
                workflow.ShowCurrentState();
            })
        {
        }
    }
}
