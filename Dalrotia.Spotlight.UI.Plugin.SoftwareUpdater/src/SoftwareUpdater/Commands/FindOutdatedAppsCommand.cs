/*
 * One action exposed both as an app command and as the StartSoftwareUpdaterScan command-line
 * action. It navigates to the software updater proxy view model, then tells the shared workflow to
 * start a scan.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Commands
{
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    public class FindOutdatedAppsCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly ISoftwareUpdaterWorkflow _softwareUpdaterWorkflow;

        public FindOutdatedAppsCommand(
            ISoftwareUpdaterWorkflow softwareUpdaterWorkflow,
            INavigationService navigationService)
        {
            _navigationService = navigationService;
            _softwareUpdaterWorkflow = softwareUpdaterWorkflow;
        }

        /// <summary>
        /// Taken from nameof, so renaming the class changes the identifier callers see.
        /// </summary>
        public string Name => nameof(FindOutdatedAppsCommand);

        public CommandLineActionId ActionId => CommandLineActionId.StartSoftwareUpdaterScan;

        /// <summary>
        /// The parameter is ignored. Navigation happens before StartScan, and the returned task is
        /// already complete, so awaiting it does not wait for the scan.
        /// </summary>
        public Task ExecuteAsync(string parameter)
        {
            _navigationService.NavigateTo<SoftwareUpdaterProxyViewModel>();
            _softwareUpdaterWorkflow.StartScan();

            return Task.CompletedTask;
        }
    }
}
