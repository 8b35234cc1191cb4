/*
 * Defines the kinds of start page and a contract that picks which one, if any, applies to given
 * user settings and checks whether one was shown within a time span.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Utils.StartPage
{
    /// <summary>
    /// Members without explicit values are numbered 0 to 15 in order, so inserting one renumbers
    /// every later member; the second block are aliases, for example Router equals WelcomePage (10)
    /// and Reactivation equals LoginToReactivateLicense (0), so an alias compares equal to its
    /// target and ToString may print either name.
    /// </summary>
    public enum StartPageType
    {
        LoginToReactivateLicense,
        AvMigrationNotification,
        Sha2UpdateNotification,
        IdentityAssistantNotification,
        LightModeNotification,
        AfterInstallReminder,
        SwuAfterInstallReminder,
        WelcomePageReminder,
        WelcomePageActivateAvIsec,
        UpdateNotification,
        WelcomePage,
        WelcomePageSoftwareUpdater,
        WelcomePageVpn,
        WelcomePageSpeedup,
        WelcomePageFirewall,
        WelcomePageDalrotiaSecureBrowser,
        Router = WelcomePage,
        Sentinel = WelcomePageSoftwareUpdater,
        Vpn = WelcomePageVpn,
        Speedup = WelcomePageSpeedup,
        ActivationCompleted = AfterInstallReminder,
        ActivationCompletedSwu = SwuAfterInstallReminder,
        LicenseReminder = WelcomePageReminder,
        ActivateAVISec = WelcomePageActivateAvIsec,
        DalrotiaSecureBrowser = WelcomePageDalrotiaSecureBrowser,
        ProductUpdate = UpdateNotification,
        LightModeUpdate = LightModeNotification,
        Sha2Update = Sha2UpdateNotification,
        AvMigration = AvMigrationNotification,
        Reactivation = LoginToReactivateLicense,
        Firewall = WelcomePageFirewall,
        IdentityAssistant = IdentityAssistantNotification
    }

    public interface IStartPageLogic
    {
        /// <summary>
        /// Maybe lets the result say that no start page applies.
        /// </summary>
        Maybe<StartPageType> GetStartPageType(ISettings userSettings);
        bool WasStartPageShownWithinTimeFrame(TimeSpan timeFrame, ISettings userSettings);
    }
}
