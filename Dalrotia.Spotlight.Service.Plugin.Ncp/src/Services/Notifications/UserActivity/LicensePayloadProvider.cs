/*
 * Builds the License section of the user-activity event payload from the main license. Most fields
 * come from the converted license information, while "runtime_type" and "runtime" are read
 * directly from the raw license object.
 */
using System.Collections.Generic;
using DryIocAttributes;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity
{
    [ExportEx(typeof(IUserActivityPayloadProvider))]
    internal sealed class LicensePayloadProvider : IUserActivityPayloadProvider
    {
        private readonly ILicenseProvider _licenseProvider;
        private readonly ILicenseConverter _licenseConverter;

        public LicensePayloadProvider(ILicenseProvider licenseProvider, ILicenseConverter licenseConverter)
        {
            _licenseProvider = licenseProvider;
            _licenseConverter = licenseConverter;
        }

        public (PayloadSection, IReadOnlyDictionary<string, object>) GetProperties()
        {
            var section = PayloadSection.License;
            var license = _licenseProvider.GetMainLicense();

            // The conversion supplies the derived values, such as expiry flags and remaining days,
            // that the raw license does not hold directly.
            var licenseInformation = _licenseConverter.Convert(license);
            var properties = new Dictionary<string, object>
            {
                { "app_id", licenseInformation.ProductId },
                { "is_expired", licenseInformation.IsExpired },
                { "is_warning", licenseInformation.IsWarning },
                { "days_till_expiration", licenseInformation.RemainingDays },
                { "runtime_type", license.RuntimeUnit },
                { "runtime", license.Runtime },
                { "license_type", licenseInformation.LicenseType },
                { "subscription_type", licenseInformation.SubscriptionType },
            };

            return (section, properties);
        }
    }
}
