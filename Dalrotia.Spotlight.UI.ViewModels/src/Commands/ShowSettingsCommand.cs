/*
 * Opens the settings dialog, optionally preselecting a page, and can be run as an app command or a
 * command-line action. ExecuteAsync records a telemetry click. For a non-blank parameter it
 * creates a settings pages info container and selects the page with that name. Finally it awaits
 * the modal settings dialog.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    public class ShowSettingsCommand : IAppCommand, ICommandLineAction
    {
        private readonly IModalDialogService _modalDialogService;
        private readonly IFactory<ISettingsPagesInfoContainer> _settingsPagesInfoContainerFactory;
        private readonly ITelemetryServiceClient _telemetryService;

        public ShowSettingsCommand(
            ITelemetryServiceClient telemetryService,
            IModalDialogService modalDialogService,
            IFactory<ISettingsPagesInfoContainer> settingsPagesInfoContainerFactory)
        {
            _modalDialogService = modalDialogService;
            _settingsPagesInfoContainerFactory = settingsPagesInfoContainerFactory;
            _telemetryService = telemetryService;
        }

        public string Name => nameof(ShowSettingsCommand);

        public CommandLineActionId ActionId => CommandLineActionId.ShowSettings;

        public async Task ExecuteAsync(string parameter)
        {
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "window_settings" });

            // Whitespace-only input counts as blank, so "  " skips page selection just like null
            // or empty.
            if (!string.IsNullOrWhiteSpace(parameter))
            {
                // A container is taken from the factory on each such call instead of being held in
                // a field.
                var settingsPagesInfoContainer = _settingsPagesInfoContainerFactory.Create();
                settingsPagesInfoContainer.SelectPage(parameter);
            }

            // The dialog is awaited last, so any page selection above is made before it is shown.
            await _modalDialogService.ShowAsync<SettingsViewModel>();
        }
    }
}
