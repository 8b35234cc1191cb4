/*
 * Met when the current active user's UI settings do not record the welcome page as shown, with a
 * missing entry read as false; with no active user the condition counts as met.
 */
using Dalrotia.Spotlight.Common.Interface.State.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions
{
    [ExportEx(typeof(IOldWelcomePageNotShownCondition))]
    internal class OldWelcomePageNotShownCondition : IOldWelcomePageNotShownCondition
    {
        private readonly ISettingsFactory _settingsFactory;

        public OldWelcomePageNotShownCondition(ISettingsFactory settingsFactory)
        {
            _settingsFactory = settingsFactory;
        }

        public bool IsMet()
        {
            var activeUser = _settingsFactory.GetCurrentActiveUser();

            // Example: a user whose WelcomePageShown reads true gives false; no active user takes
            // the second branch and gives true.
            return activeUser.Match(userSettings => userSettings.Read(SettingsSections.Ui, "WelcomePageShown", false) == false,
                                    () => true);
        }
    }
}
