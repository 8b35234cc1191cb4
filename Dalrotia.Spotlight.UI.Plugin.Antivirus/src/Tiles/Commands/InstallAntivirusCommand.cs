/*
 * Command behind the install tile. It refuses to start when a third-party protection SDK is
 * reported installed and logs an error; otherwise it opens the installation view and initializes
 * the install workflow.
 */
using Dalrotia.Spotlight.UI.Plugin.Antivirus;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation;
using Prism.Commands;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands
{
    internal sealed class InstallAntivirusCommand : DelegateCommand, IInstallAntivirusCommand
    {
        public InstallAntivirusCommand(IInstallWorkflow installWorkflow, INavigationService navigationService, IEndpointProtectionInfo endpointProtectionInfo)
            : base(() =>
                   {
                       // Checked on each execution, not at construction, so the result reflects
                       // the state at click time. No CanExecute is supplied, so the command stays
                       // enabled even when it will only log.
                       if (endpointProtectionInfo.IsThirdPartyProtectionSdkInstalled)
                       {
                           LoggerFactory.GetLogger<InstallAntivirusCommand>(Component.Antivirus).Error("Antivirus installation cannot continue. Incompatible product already installed.");
                       }
                       else
                       {
                           // Navigation is requested before Initialize is called on the workflow.
                           navigationService.NavigateTo<InstallProxyViewModel>();
                           installWorkflow.Initialize();
                       }
                   })
        {
        }
    }
}
