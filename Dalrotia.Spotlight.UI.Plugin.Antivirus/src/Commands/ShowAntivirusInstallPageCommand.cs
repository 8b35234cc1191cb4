/*
 * Command-line action that goes to the main page, then opens the antivirus install view and
 * initializes the install workflow. It ignores the parameter and completes synchronously.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation;
using DryIocAttributes;
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Commands
{
    [ExportEx(typeof(ICommandLineAction))]
    internal class ShowAntivirusInstallPageCommand : ICommandLineAction
    {
        private readonly INavigationService _navigation;
        private readonly IInstallWorkflow _installWorkflow;

        public ShowAntivirusInstallPageCommand(INavigationService navigation, IInstallWorkflow installWorkflow)
            :base()
        {
            _navigation = navigation;
            _installWorkflow = installWorkflow;
        }

        public CommandLineActionId ActionId => CommandLineActionId.ShowAntivirusInstallPage;

        public async Task ExecuteAsync(string parameter)
        {
            // Going to the main page first puts the install view on top of the main page, whatever
            // page was showing before. The workflow is initialized only after the view has been
            // navigated to.
            _navigation.NavigateToMainPage();
            _navigation.NavigateTo<InstallProxyViewModel>();
            _installWorkflow.Initialize();

            await Task.CompletedTask;
        }
    }
}
