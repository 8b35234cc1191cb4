/*
 * Adds license details to heartbeat telemetry: the main license's runtime unit, runtime, and
 * subscription flag, plus the names of products that hold a pro or trial license. License data is
 * cached in fields. The first call to GetProperties fills the cache, and the LicenseChanged event
 * refreshes it after that. For an unlicensed main license, all four values are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    public class HeartbeatLicensePropertiesProvider : IHeartbeatPropertiesProvider
    {
        private readonly ILicenseProvider _licenseProvider;

        /// <summary>
        /// Cached result of GetMainLicense. It is replaced as a whole on each refresh.
        /// </summary>
        private LicenseInformation _currentLicense;
        private string[] _proProducts;
        /// <summary>
        /// 0 until the first GetProperties has loaded the licenses, then 1. It is changed only
        /// through Interlocked.
        /// </summary>
        private int _initialized;

        public HeartbeatLicensePropertiesProvider(ILicenseProvider licenseProvider)
        {
            _licenseProvider = licenseProvider;
            // Keeps the cached license and product list current without querying on every
            // heartbeat.
            _licenseProvider.LicenseChanged += (sender, args) => UpdateLicenses();
        }

        /// <summary>
        /// True only for an Unlicensed main license. The properties below return null in that case,
        /// so free users send empty license details.
        /// </summary>
        private bool IsFree => _currentLicense?.Type == LicenseType.Unlicensed;
        private string RuntimeUnit => !IsFree ? _currentLicense.RuntimeUnit : null;
        private int? Runtime => !IsFree ? _currentLicense.Runtime : default(int?);
        private bool? IsSubscriptionEnabled => !IsFree ? _currentLicense.IsSubscriptionEnabled : default(bool?);
        private string[] ProServices => !IsFree ? _proProducts : null;

        /// <summary>
        /// This is an iterator, so the one-time load happens on the first enumeration, not when the
        /// method is called. CompareExchange lets only the caller that flips 0 to 1 perform the
        /// load.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            if (Interlocked.CompareExchange(ref _initialized, 1, 0) == 0)
                UpdateLicenses();

            yield return Property("Main License Runtime Type", RuntimeUnit);
            yield return Property("Main License Runtime", Runtime);
            yield return Property("Main License Subscription Enabled", IsSubscriptionEnabled);
            yield return Property("Pro Services", ProServices);
        }

        private static KeyValuePair<string, object> Property(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        private void UpdateLicenses()
        {
            _currentLicense = _licenseProvider.GetMainLicense();
            _proProducts = GetProProducts();
        }

        /// <summary>
        /// Asks the license provider about every value of Product and keeps the names of those
        /// whose license is pro or trial. For example, a product on trial appears here just as a
        /// paid one does.
        /// </summary>
        private string[] GetProProducts()
        {
            return ((Product[])Enum.GetValues(typeof(Product)))
                .Where(p =>
                {
                    var licenseInformation = _licenseProvider.GetLicense(p);
                    return licenseInformation.IsPro() || licenseInformation.IsTrial();
                })
                .Select(p => p.ToString())
                .ToArray();
        }
    }
}
