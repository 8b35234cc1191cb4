/*
 * Command-line action that opens the firewall welcome page. It is not registered as an app
 * command. ExecuteAsync ignores its parameter, navigates and returns a completed task.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    public class ShowFirewallWelcomePageCommand : ICommandLineAction
    {
        private readonly INavigationService _navigationService;

        public ShowFirewallWelcomePageCommand(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public CommandLineActionId ActionId => CommandLineActionId.ShowFirewallWelcomePage;

        public Task ExecuteAsync(string parameter)
        {
            // No dashboard or main page navigation comes first, so the page opens from wherever
            // navigation currently stands.
            _navigationService.NavigateTo<WelcomePageFirewallViewModel>();
            return Task.CompletedTask;
        }
    }
}
