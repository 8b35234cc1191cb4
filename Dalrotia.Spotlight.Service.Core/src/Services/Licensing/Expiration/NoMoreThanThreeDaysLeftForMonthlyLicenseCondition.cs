/*
 * Trigger condition that holds back triggers only for active monthly subscriptions that still have
 * four or more days left. It is met when the subscription is disabled, when the subscription is
 * not monthly, or when fewer than four days remain until expiration, measured against the injected
 * clock.
 */
using System;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ITriggerCondition))]
    public class NoMoreThanThreeDaysLeftForMonthlyLicenseCondition : ITriggerCondition
    {
        public NoMoreThanThreeDaysLeftForMonthlyLicenseCondition(
            IClock clock)
        {
            _clock = clock;
        }

        #region ITriggerCondition

        public bool IsMet(
            Trigger trigger,
            Acp.Resources.ConnectClient.LicenseInformation license)
        {
            // The checks short-circuit, so the expiration date is read only for active monthly
            // subscriptions.
            return IsSubscriptionDisabled(license) ||
                   IsOtherThanMonthlySubscription(license) ||
                   ExpiresSoon(license);
        }

        #endregion

        #region methods

        private static bool IsSubscriptionDisabled(
            LicenseBase license)
        {
            // A subscription value of exactly "0" counts as disabled.
            return license.Subscription == "0";
        }

        private static bool IsOtherThanMonthlySubscription(
            LicenseBase license)
        {
            // The match is case-sensitive, so "Monthly" counts as not monthly. A null subscription
            // type would throw here.
            return !license.SubscriptionType.StartsWith("monthly");
        }

        private bool ExpiresSoon(
            LicenseBase license)
        {
            // TotalDays is fractional: 3.9 days left gives true, 4.0 gives false, and an already
            // expired license gives a negative value, which is true.
            return license.GetExpirationDateAsUtc()
                .Subtract(_clock.UtcNow)
                .TotalDays < 4;
        }

        #endregion

        #region fields

        private readonly IClock _clock;

        #endregion
    }
}
