using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Commands
{
    /// <summary>
    /// Dispatched by the driver updater's quick action: opens the driver updater and starts its scan.
    /// </summary>
    [ExportEx(typeof(IAppCommand))]
    public class FindOutdatedDriversCommand : IAppCommand
    {
        private readonly INavigationService _navigationService;

        public FindOutdatedDriversCommand(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public string Name => nameof(FindOutdatedDriversCommand);

        public Task ExecuteAsync(string parameter)
        {
            _navigationService.NavigateTo<DriverUpdaterViewModel>().ShowScanProgressView();

            return Task.CompletedTask;
        }
    }
}
