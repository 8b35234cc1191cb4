/*
 * Builds the expiration trigger for a license from its lifetime information. Days until expiration
 * are bucketed into fixed groups, and each group becomes a trigger name under the
 * "license_expiration/" prefix. The app id, display name, day count and expiration date are
 * attached as parameters. There is no trigger when the license expires more than 30 days out.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.Linq;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ITriggerFactory))]
    public class TriggerFactory : ITriggerFactory
    {
        private const string TriggerNamePrefix = "license_expiration/";

        public TriggerFactory(
            ILicenseLifetimeProvider lifetimeProvider)
        {
            _lifetimeProvider = lifetimeProvider;
        }

        #region ITriggerFactory

        /// <summary>
        /// Returns none when no group matches; otherwise the lifetime is read once and shared
        /// between the name and the parameters.
        /// </summary>
        public Maybe<Trigger> Create(
            LicenseInformation license)
        {
            Guard.NotNull(
                license,
                nameof(license));

            var licenseLifetime = _lifetimeProvider.GetLifetimeInformation(license);

            return GetName(licenseLifetime)
                .Select(
                    name => Trigger.Create(
                        name,
                        GetParameters(licenseLifetime)));
        }

        #endregion

        #region methods

        private Maybe<string> GetName(ILicenseLifetimeInformation licenseLifetime)
        {
            return GetTriggerGroup(licenseLifetime)
                .Select(ConvertToName);
        }

        /// <summary>
        /// Picks the first group that is greater than or equal to ExpiresIn.Days. Days truncates
        /// toward zero. For example, 7 days gives 10, -5 gives -2, -100 gives -60, 0.5 days gives
        /// 0, and 31 gives none.
        /// </summary>
        private Maybe<int> GetTriggerGroup(ILicenseLifetimeInformation lifetimeInformation)
        {
            return _daysUntilExpirationGroups
                .FirstOrNone(day => lifetimeInformation.ExpiresIn.Days <= day);
        }

        private static string ConvertToName(int triggerGroup)
        {
            // Non-negative groups get "b" and negative groups get "a" with the absolute value. For
            // example, 10 gives "license_expiration/b10" and -2 gives "license_expiration/a2".
            return triggerGroup >= 0
                ? $"{TriggerNamePrefix}b{triggerGroup}"
                : $"{TriggerNamePrefix}a{Math.Abs(triggerGroup)}";
        }

        private static Dictionary<string, string> GetParameters(ILicenseLifetimeInformation lifetimeInformation)
        {
            // The bundle id and display name are null when the license has no App.
            return new Dictionary<string, string>
            {
                { "bundle_id", GetBundleId(lifetimeInformation.OriginalLicense) },
                { "display_name", GetDisplayName(lifetimeInformation.OriginalLicense) },
                { "days_until_expiration", GetDaysUntilExpiration(lifetimeInformation) },
                { "expiration_date", GetExpirationDate(lifetimeInformation) }
            };
        }

        private static string GetBundleId(LicenseInformation license)
        {
            return license.App?.Id;
        }

        private static string GetDisplayName(LicenseInformation license)
        {
            return license.App?.DisplayText;
        }

        private static string GetDaysUntilExpiration(ILicenseLifetimeInformation lifetimeInformation)
        {
            // Whole days only, the same truncated value used for grouping.
            return lifetimeInformation.ExpiresIn.Days.ToString();
        }

        private static string GetExpirationDate(ILicenseLifetimeInformation lifetimeInformation)
        {
            return lifetimeInformation.ExpirationDate;
        }

        #endregion

        #region fields

        private readonly ILicenseLifetimeProvider _lifetimeProvider;

        /// <summary>
        /// Must stay in ascending order, because the first match wins. The lowest group catches
        /// every license expired for 60 days or more.
        /// </summary>
        private readonly int[] _daysUntilExpirationGroups =
        {
            -60,
            -45,
            -30,
            -15,
            -10,
            -6,
            -2,
            0,
            1,
            2,
            3,
            4,
            5,
            10,
            15,
            20,
            25,
            30
        };

        #endregion
    }
}
