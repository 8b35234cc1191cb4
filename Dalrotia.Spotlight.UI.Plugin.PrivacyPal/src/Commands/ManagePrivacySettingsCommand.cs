using DryIocAttributes;
using System.Threading.Tasks;

using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;

using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Commands
{
    /// <summary>
    /// Represents a <see cref="IAppCommand"/> implementation that navigates to the privacy profile page
    /// </summary>
    /// <seealso cref="Dalrotia.Spotlight.Core.Ui.Commands.AppCommands.IAppCommand" />
    [ExportEx(typeof(IAppCommand))]
    public class ManagePrivacySettingsCommand : IAppCommand
    {
        /// <summary>
        /// Must match the Name of ManagePrivacySettingsCommand through AppCommandName in the quick
        /// action; renaming the class changes the Name and breaks that link.
        /// </summary>
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagePrivacySettingsCommand"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        public ManagePrivacySettingsCommand(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <infodoc />
        public string Name => nameof(ManagePrivacySettingsCommand);

        /// <infodoc />
        public async Task ExecuteAsync(string parameter)
        {
            // Navigation starts synchronously before the method yields, so the page change begins
            // before ExecuteAsync returns.
            _navigationService.NavigateTo<PrivacyProfileViewModel>();

            // Awaiting an already completed task keeps the async signature and adds no delay.
            await Task.CompletedTask;
        }
    }
}
