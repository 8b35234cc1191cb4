/*
 * Internal command-line action that brings up the security area with its tiles page active. It
 * ignores its parameter.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    internal class ShowSecurityTabCommand : ICommandLineAction
    {
        private readonly INavigationService _navigation;

        public ShowSecurityTabCommand(INavigationService navigation)
        {
            _navigation = navigation;
        }

        public CommandLineActionId ActionId => CommandLineActionId.ShowSecurityTab;

        public async Task ExecuteAsync(string parameter)
        {
            _navigation.NavigateToMainPage();
            // Main page navigation runs first; then the value returned by navigating to the
            // security view model is used to make the tiles sub-page active.
            _navigation.NavigateTo<SecurityViewModel>().SetActivePage<SecurityTilesViewModel>();

            await Task.CompletedTask;
        }
    }
}
