/*
 * Serves as both an app command and a command-line action, exported to the DryIoc container under
 * both interfaces. When run, it opens the main page, then the secure browser proxy view model, and
 * then initializes the install flow. The parameter is not used.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Plugin.SecureBrowser.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser.Commands
{
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    public class ShowSecureBrowserPageCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigationService;
        private readonly IInstallFlow _installFlow;

        public ShowSecureBrowserPageCommand(INavigationService navigationService, IInstallFlow installFlow)
        {
            _navigationService = navigationService;
            _installFlow = installFlow;
        }

        public string Name => "ShowSecureBrowserPageCommand";
        public CommandLineActionId ActionId => CommandLineActionId.ShowSecureBrowserPage;
        public async Task ExecuteAsync(string parameter)
        {
            // The main page comes first, so the secure browser page is opened from it.
            _navigationService.NavigateToMainPage();
            _navigationService.NavigateTo<SecureBrowserProxyViewModel>();

            _installFlow.Initialize();

            // This only satisfies the async signature, so the method finishes synchronously.
            await Task.CompletedTask;
        }
    }
}
