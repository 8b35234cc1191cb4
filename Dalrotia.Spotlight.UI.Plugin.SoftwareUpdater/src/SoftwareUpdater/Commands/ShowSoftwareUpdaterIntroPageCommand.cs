/*
 * App command that uses the UI thread dispatcher to navigate first to the dashboard and then to
 * the software updater proxy view model.
 */
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using DryIocAttributes;
using System.Threading.Tasks;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Commands
{
    [ExportEx(typeof(IAppCommand))]
    public class ShowSoftwareUpdaterIntroPageCommand : IAppCommand
    {
        private readonly INavigationService _navigationService;
        private readonly IUiThreadDispatcher _dispatcher;

        public ShowSoftwareUpdaterIntroPageCommand(
            INavigationService navigationService,
            IUiThreadDispatcher dispatcher)
        {
            _navigationService = navigationService;
            _dispatcher = dispatcher;
        }

        public string Name => nameof(ShowSoftwareUpdaterIntroPageCommand);

        /// <summary>
        /// Both navigation steps run inside one dispatcher callback, so the dashboard step always
        /// precedes the proxy step. The parameter is unused and the returned task is already
        /// complete.
        /// </summary>
        public Task ExecuteAsync(string parameter)
        {
            _dispatcher.Invoke(() =>
            {
                _navigationService.NavigateToDashboard();
                _navigationService.NavigateTo<SoftwareUpdaterProxyViewModel>();
            });

            return Task.CompletedTask;
        }
    }
}
