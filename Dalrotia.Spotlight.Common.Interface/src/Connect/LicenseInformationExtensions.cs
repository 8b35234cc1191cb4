/*
 * Classifies a LicenseInformation by its app type and app Id, or by license type, expiry and
 * validity. Single-bundle checks compare one Id or a short list. The Pro product checks go through
 * IsProProduct, which looks up bundle apps in one list and standalone apps in another. The
 * classification checks return false for a null license or App instead of throwing. IsSame
 * dereferences both licenses directly.
 */
using System;
using System.Linq;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Interface.Connect
{
    public static class LicenseInformationExtensions
    {
        /// <summary>
        /// Key value marking a fallback license; IsFallbackFree compares against it.
        /// </summary>
        public static readonly string UnknownFallbackLicenseKey = "--unknown-fallback-license-key--";

        /// <summary>
        /// A null license or App makes the first comparison false, so &amp;&amp; stops before
        /// licenseInformation.App.Id is read.
        /// </summary>
        public static bool IsIsec(this LicenseInformation licenseInformation) =>
            licenseInformation?.App?.AppType == AppType.Bundle && licenseInformation.App.Id == "isec0";

        public static bool IsPrime(this LicenseInformation licenseInformation) =>
            licenseInformation?.App?.AppType == AppType.Bundle &&
            (licenseInformation.App.Id == "aps10" ||
            licenseInformation.App.Id == "aps20" ||
            licenseInformation.App.Id == "aps30");

        public static bool IsAos(this LicenseInformation licenseInformation) =>
            licenseInformation?.App?.AppType == AppType.Bundle && licenseInformation.App.Id == "ispm0";

        public static bool IsTotalSecurity(this LicenseInformation licenseInformation) =>
            licenseInformation?.App?.AppType == AppType.Bundle && licenseInformation.App.Id == "atss0";

        public static bool IsAdFree(this LicenseInformation licenseInformation) =>
            licenseInformation?.App?.AppType == AppType.Bundle && licenseInformation.App.Id == "aps50";

        public static bool IsAvPro(this LicenseInformation licenseInformation)
        {
            // avoe0 appears in both lists, so it counts as Pro whether the app is a bundle or
            // standalone.
            var avProBundleIds = new[] { "aapl0", "aap30", "aap50", "aap60", "avpw0", "apwp0",
                "aapp0", "aapd0", "aapd5", "avoe0", "aapl0", "avps0" };
            var avProStandloneAppIds = new[] { "avoe0" };

            return IsProProduct(licenseInformation, avProBundleIds, avProStandloneAppIds);
        }

        public static bool IsVpnPro(this LicenseInformation licenseInformation)
        {
            var vpnProBundleIds = new[] { "trvpn", "avpa0" };
            var vpnProStandloneAppIds = new[] { "vpbe0", "avpp0", "vpnwn" };

            return IsProProduct(licenseInformation, vpnProBundleIds, vpnProStandloneAppIds);
        }

        public static bool IsSpeedupPro(this LicenseInformation licenseInformation)
        {
            var speedupProBundleIds = new[] { "assu0", "asu70" };
            var speedupProStandloneAppIds = new[] { "asu50", "asu60" };

            return IsProProduct(licenseInformation, speedupProBundleIds, speedupProStandloneAppIds);
        }

        public static bool IsUpdaterPro(this LicenseInformation licenseInformation)
        {
            var speedupProBundleIds = new[] { "swoe0" };
            var speedupProStandloneAppIds = new[] { "swup0" };

            return IsProProduct(licenseInformation, speedupProBundleIds, speedupProStandloneAppIds);
        }

        /// <summary>
        /// Pro means a subscription or trial that is not expired and IsValid, regardless of app Id.
        /// Once the type test passes the license is non-null, so the later reads cannot meet null.
        /// </summary>
        public static bool IsPro(this LicenseInformation licenseInformation) =>
            (licenseInformation?.Type == LicenseType.Subscription || licenseInformation?.Type == LicenseType.Trial)
            && licenseInformation.Expired == false
            && licenseInformation.IsValid;

        /// <summary>
        /// Trial either by type or as a subscription whose SubscriptionType ends with "-trial",
        /// such as "annual-trial". This EndsWith overload compares using the current culture.
        /// </summary>
        public static bool IsTrial(this LicenseInformation licenseInformation) =>
            licenseInformation?.Type == LicenseType.Trial
            || (licenseInformation?.Type == LicenseType.Subscription
                && licenseInformation.SubscriptionType != null
                && licenseInformation.SubscriptionType.EndsWith("-trial"));

        public static bool IsFallbackFree(this LicenseInformation licenseInformation) =>
            licenseInformation?.Key == UnknownFallbackLicenseKey;

        /// <summary>
        /// Compares only type, expiry, app type and app Id; keys and other fields may differ. A
        /// null App on either side is tolerated, and two null Apps match.
        /// </summary>
        public static bool IsSame(this LicenseInformation licenseInformation,
            LicenseInformation otherLicenseInformation) =>
                licenseInformation.Type == otherLicenseInformation.Type &&
                licenseInformation.Expired == otherLicenseInformation.Expired &&
                licenseInformation.App?.AppType == otherLicenseInformation.App?.AppType &&
                licenseInformation.App?.Id == otherLicenseInformation.App?.Id;

        /// <summary>
        /// A DateTime.MinValue from GetCreationDateAsUtc becomes Maybe.None; any other value
        /// converts implicitly into a Maybe holding it.
        /// </summary>
        public static Maybe<DateTime> TryGetCreationDateAsUtc(this LicenseInformation licenseInformation)
        {
            var creationDateAsUtc = licenseInformation.GetCreationDateAsUtc();
            return (creationDateAsUtc != DateTime.MinValue) ? creationDateAsUtc : Maybe<DateTime>.None;
        }

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, this is true for a bundle whose Id is in the
        /// bundle list or a standalone app whose Id is in the standalone list. Any other AppType
        /// gives false.
        /// </summary>
        private static bool IsProProduct(LicenseInformation license, string[] proBundleIds, string[] proStandaloneAppIds)
        {
            if (license?.App == null)
                return false;

            return license.App.AppType == AppType.Bundle && proBundleIds.Contains(license.App.Id) ||
                   license.App.AppType == AppType.Standalone && proStandaloneAppIds.Contains(license.App.Id);
        }
    }
}
