/*
 * Brings up the antivirus status page inside the main page when the antivirus feature is
 * available. It can be reached both as an app command and as a command line action. Availability
 * is read again on every call, and the two navigation steps always run in the same order.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Status;
using DryIocAttributes;
using System.Threading.Tasks;


namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Commands
{
    /// <summary>
    /// Each export registers this one class under a separate interface, so both routes run the same
    /// ExecuteAsync.
    /// </summary>
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class ManageAntivirusCommand : IAppCommand, ICommandLineAction
    {
        private readonly INavigationService _navigation;
        private readonly IAntivirusFeature _antivirusFeature;

        public string Name => "ManageAntivirusCommand";
        public CommandLineActionId ActionId => CommandLineActionId.ManageAntivirus;

        public ManageAntivirusCommand(INavigationService navigation, IAntivirusFeature antivirusFeature)
        {
            _navigation = navigation;
            _antivirusFeature = antivirusFeature;
        }

        /// <summary>
        /// Does nothing when the antivirus feature is unavailable; the parameter is ignored.
        /// </summary>
        public async Task ExecuteAsync(string parameter)
        {
            // This is checked on each run, not in the constructor, so a later change in
            // availability is honoured.
            if (!_antivirusFeature.IsAvailable)
                return;

            // Opens the main page first so the status page is shown inside it.
            _navigation.NavigateToMainPage();
            _navigation.NavigateTo<StatusViewModel>();
            await Task.CompletedTask;
        }
    }
}
