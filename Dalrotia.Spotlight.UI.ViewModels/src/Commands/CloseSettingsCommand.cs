/*
 * Closes the settings dialog on request, reachable both as a named app command and as the
 * CloseSettings command-line action; both routes end in the same ExecuteAsync, which hands the
 * work to the injected modal dialog service.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    /// <summary>
    /// AppendNotKeyed adds this class beside other IAppCommand and ICommandLineAction exports
    /// instead of replacing them.
    /// </summary>
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    public class CloseSettingsCommand : IAppCommand, ICommandLineAction
    {
        private readonly IModalDialogService _modalDialogService;

        public CloseSettingsCommand(IModalDialogService modalDialogService)
        {
            _modalDialogService = modalDialogService;
        }

        public string Name => "CloseSettingsCommand";
        public CommandLineActionId ActionId => CommandLineActionId.CloseSettings;

        /// <summary>
        /// The parameter is ignored. Only the settings dialog is closed, and other modal dialogs
        /// are left alone.
        /// </summary>
        public async Task ExecuteAsync(string parameter)
        {
            // Awaiting makes the returned task finish only after the dialog service has finished
            // closing.
            await _modalDialogService.CloseAsync<SettingsViewModel>();
        }
    }
}
