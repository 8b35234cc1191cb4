/*
 * Opens the dashboard and then starts the smart scan flow, reachable as an app command and as the
 * StartSmartScan command-line action. Navigation is requested before Start is called, and the
 * parameter is ignored.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    public class StartSmartScanCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly ISmartScanFlow _smartScanFlow;

        public StartSmartScanCommand(INavigationService navigationService, ISmartScanFlow smartScanFlow)
        {
            _navigationService = navigationService;
            _smartScanFlow = smartScanFlow;
        }

        public string Name => nameof(StartSmartScanCommand);

        public CommandLineActionId ActionId => CommandLineActionId.StartSmartScan;

        public async Task ExecuteAsync(string parameter)
        {
            _navigationService.NavigateToDashboard();
            _smartScanFlow.Start();
            // Awaiting an already completed task lets the method stay async while it runs to the
            // end synchronously.
            await Task.CompletedTask;
        }
    }
}
