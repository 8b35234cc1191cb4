/*
 * App command and command-line action that opens the optimizer's scanning page. It is exported
 * under both interfaces, so one class serves in-app invocation by Name and the StartOptimizerScan
 * command-line action.
 */
using DryIocAttributes;
using System;
using System.Threading.Tasks;
using ServiceCommandLineActions = Dalrotia.Spotlight.UI.Common.CommandLineActions;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Commands
{
    /// <summary>
    /// Navigates to Optimizer scanning page
    /// </summary>
    [ExportEx(typeof(Dalrotia.Spotlight.Core.Ui.Commands.AppCommands.IAppCommand))]
    [ExportEx(typeof(ServiceCommandLineActions.ICommandLineAction))]
    public class StartOptimizerScanCommand : Dalrotia.Spotlight.Core.Ui.Commands.AppCommands.IAppCommand, ServiceCommandLineActions.ICommandLineAction
    {
        private readonly Dalrotia.Spotlight.Core.Ui.Navigation.INavigationService _navigationService;

        public StartOptimizerScanCommand(Dalrotia.Spotlight.Core.Ui.Navigation.INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public string Name => "StartOptimizerScanCommand";

        public Dalrotia.Spotlight.Common.Interface.CommandLine.CommandLineActionId ActionId => Dalrotia.Spotlight.Common.Interface.CommandLine.CommandLineActionId.StartOptimizerScan;


        /// <summary>
        /// Goes to the main page first, then navigates to the optimizer view model and switches it
        /// to the scanning sub-page. NavigateTo's result must be a ProxyViewModel, or the cast
        /// throws. All the steps are synchronous, and the awaited completed task only fits the
        /// async signature.
        /// </summary>
        public async Task ExecuteAsync(string parameter)
        {
            _navigationService.NavigateToMainPage();
            var proxy = (Dalrotia.Spotlight.UI.Common.ViewModels.ProxyViewModel)_navigationService.NavigateTo<Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer.OptimizerViewModel>();
            proxy.SetActivePage<Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer.OptimizerScanningViewModel>();
            await Task.CompletedTask;
        }
    }
}
