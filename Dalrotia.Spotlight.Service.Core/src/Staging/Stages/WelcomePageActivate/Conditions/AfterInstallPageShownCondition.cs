/*
 * Met when the current active user's transient-state settings hold a timestamp for the
 * after-install page, or when there is no active user at all.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.State.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate.Conditions
{
    [ExportEx(typeof(IAfterInstallPageShownCondition))]
    internal class AfterInstallPageShownCondition : IAfterInstallPageShownCondition
    {
        private readonly ISettingsFactory _settingsFactory;

        public AfterInstallPageShownCondition(ISettingsFactory settingsFactory)
        {
            _settingsFactory = settingsFactory;
        }

        public bool IsMet()
        {
            var activeUser = _settingsFactory.GetCurrentActiveUser();

            // Only whether a value comes back matters, not the recorded time itself; the no-user
            // branch counts as met.
            return activeUser.Match(userSettings => userSettings.Read<DateTime?>(SettingsSections.TransientState, "AfterInstallPageShown").HasValue,
                                    () => true);
        }
    }
}
