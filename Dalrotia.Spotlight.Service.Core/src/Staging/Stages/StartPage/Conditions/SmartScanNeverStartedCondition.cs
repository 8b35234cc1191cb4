/*
 * Holds when the current active user's settings show no smart scan start. It checks both the
 * LastScanStartUtc time and the WelcomePageSmartScanStarted flag from installation data, and it
 * holds when there is no active user.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions
{
    [Export(typeof(ISmartScanNeverStartedCondition))]
    internal class SmartScanNeverStartedCondition : ISmartScanNeverStartedCondition
    {
        private readonly ISettingsFactory _settingsFactory;

        public SmartScanNeverStartedCondition(ISettingsFactory settingsFactory)
        {
            _settingsFactory = settingsFactory;
        }

        public bool IsMet()
        {
            var currentActiveUser = _settingsFactory.GetCurrentActiveUser();
            return currentActiveUser.Match(delegate(ISettings userSettings)
            {
                bool scanStartRecorded = userSettings.Read<DateTime?>(SettingsSections.SMARTSCAN,
                        "LastScanStartUtc", null) != null;
                bool welcomePageScanStarted = userSettings.Read(SettingsSections.MsiInstallationData, "WelcomePageSmartScanStarted",
                    false);
                // Either signal alone blocks the condition: a stored start time with the flag
                // false gives false, and so does the flag set to true with no time stored.
                return !scanStartRecorded && !welcomePageScanStarted;
            }, () => true);
        }
    }
}
