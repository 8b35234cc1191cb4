/*
 * Opens the settings dialog on its web protection page and then the domain list dialog, after
 * putting the domain taken from the command parameter into the injected predefined-domain holder.
 * The domain list reads that holder, so the order is fixed: store the domain, select the settings
 * page, await the settings dialog, then show the domain list. It can be reached both as an app
 * command and as a command line action.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Commands
{
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class ShowWebProtectionDomainsCommand : IAppCommand, ICommandLineAction
    {
        private readonly IModalDialogService _modalDialogService;
        /// <summary>
        /// Create is called on every run rather than once in the constructor, so each run selects
        /// the page on whatever the factory returns at that time.
        /// </summary>
        private readonly IFactory<ISettingsPagesInfoContainer> _settingsPagesInfoContainerFactory;
        private readonly IWebProtectionPredefinedDomain _webProtectionPredefinedDomain;

        public string Name => "ShowWebProtectionDomainsCommand";

        public CommandLineActionId ActionId => CommandLineActionId.ShowWebProtectionDomains;

        public ShowWebProtectionDomainsCommand(
            IModalDialogService modalDialogService,
            IFactory<ISettingsPagesInfoContainer> settingsPagesInfoContainerFactory,
            IWebProtectionPredefinedDomain webProtectionPredefinedDomain)
        {
            _modalDialogService = modalDialogService;
            _settingsPagesInfoContainerFactory = settingsPagesInfoContainerFactory;
            _webProtectionPredefinedDomain = webProtectionPredefinedDomain;
        }

        /// <summary>
        /// The domain parsed from the parameter is stored before the dialogs open so the domain
        /// list can pick it up.
        /// </summary>
        public async Task ExecuteAsync(string parameter)
        {
            _webProtectionPredefinedDomain.Domain = NetProtectionHelper.GetDomain(parameter);
            // The page key is a plain string and must match a page name that the settings
            // container knows.
            _settingsPagesInfoContainerFactory.Create().SelectPage("WebProtection");
            // The domain list dialog opens only after the settings dialog has been closed.
            await _modalDialogService.ShowAsync<SettingsViewModel>();
            await _modalDialogService.ShowAsync<DomainsListViewModel>();
        }
    }
}
