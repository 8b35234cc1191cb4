/*
 * Switches the main window to the app store page, and can be run as an app command or a
 * command-line action. ExecuteAsync ignores its parameter. It passes both navigation steps to the
 * UI thread dispatcher as one callback and returns once that call is made.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.AppStore;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    public class ShowAppStorePageCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly IUiThreadDispatcher _dispatcher;

        public ShowAppStorePageCommand(
            INavigationService navigationService,
            IUiThreadDispatcher dispatcher)
        {
            _navigationService = navigationService;
            _dispatcher = dispatcher;
        }

        public string Name => nameof(ShowAppStorePageCommand);
        public CommandLineActionId ActionId => CommandLineActionId.ShowAppStorePage;

        public async Task ExecuteAsync(string parameter)
        {
            _dispatcher.Invoke(() =>
            {
                // Both calls sit in one dispatcher callback, so on the UI thread the dashboard is
                // always navigated to first and the app store page is the last navigation.
                _navigationService.NavigateToDashboard();
                _navigationService.NavigateTo<AppStoreViewModel>();
            });

            // Awaiting a completed task only keeps the method async; it adds no waiting.
            await Task.CompletedTask;
        }
    }
}
