/*
 * Shows the findings of the background scanner, and can be run as an app command or a command-line
 * action. ExecuteAsync ignores its parameter and always navigates to the dashboard first. It then
 * reads the scanner's findings. Only when they contain issues are they written into the shared
 * smart-scan result and the results overview page opened; otherwise the user stays on the
 * dashboard.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using DryIocAttributes;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    public class ShowBackgroundScanResultsCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly IBackgroundScannerServiceClient _backgroundScanner;
        private readonly ISmartScanResult _smartScanResult;

        public ShowBackgroundScanResultsCommand(
            INavigationService navigationService,
            IBackgroundScannerServiceClient backgroundScanner,
            ISmartScanResult smartScanResult)
        {
            _navigationService = navigationService;
            _backgroundScanner = backgroundScanner;
            _smartScanResult = smartScanResult;
        }

        public string Name => nameof(ShowBackgroundScanResultsCommand);

        public CommandLineActionId ActionId => CommandLineActionId.ShowBackgroundScanResults;

        public async Task ExecuteAsync(string parameter)
        {
            _navigationService.NavigateToDashboard();

            // Where keeps the findings only when ContainsIssues is true, and MatchSome runs the
            // callback only for what remains, so findings without issues leave the smart-scan
            // result untouched.
            _backgroundScanner.GetFindings().Findings
                              .Where(x => x.ContainsIssues())
                              .MatchSome(findings =>
            {
                // Findings are stored before navigating, so the overview page already has the new
                // data when it is opened.
                _smartScanResult.UpdateFindings(findings);
                _navigationService.NavigateTo<SmartScanResultOverviewViewModel>();
            });

            await Task.CompletedTask;
        }
    }
}
