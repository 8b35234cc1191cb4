/*
 * Reports the main license's type and app id as telemetry properties, computing them lazily. The
 * constructor subscribes to LicenseChanged and sets up the first lazy value. Each change swaps in
 * a fresh Lazy, so the next GetProperties call reads the license again.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Telemetry;
using DryIocAttributes;
using LicenseType = Dalrotia.Acp.Resources.ConnectServices.LicenseType;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.PropertiesProvider
{
    [ExportEx(typeof(IDynamicPropertiesProvider))]
    [ExportEx(typeof(IAarrrPropertiesProvider))]
    public class LicensePropertiesProvider : IDynamicPropertiesProvider, IAarrrPropertiesProvider
    {
        /// <summary>
        /// Shared result for when there is no main license, so both keys are then missing.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, object> Empty = new Dictionary<string, object>();

        private readonly Licensing.ILicenseProvider _licenseProvider;

        /// <summary>
        /// Not readonly because OnLicenseChanged replaces it.
        /// </summary>
        private Lazy<IReadOnlyDictionary<string, object>> _properties;

        public LicensePropertiesProvider(Licensing.ILicenseProvider licenseProvider)
        {
            _licenseProvider = licenseProvider;
            _licenseProvider.LicenseChanged += OnLicenseChanged;
            _properties = InitializeProperties();
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties() => _properties.Value;

        private void OnLicenseChanged(object sender, System.EventArgs e) => _properties = InitializeProperties();

        private Lazy<IReadOnlyDictionary<string, object>> InitializeProperties() =>
            new Lazy<IReadOnlyDictionary<string, object>>(
                () => GetProperties(_licenseProvider.GetMainLicense()));

        /// <summary>
        /// Without a main license the Empty dictionary is returned; otherwise the app id is null
        /// when the license has no app.
        /// </summary>
        private static IReadOnlyDictionary<string, object> GetProperties(Maybe<LicenseInformation> maybeLicense) =>
            maybeLicense.MatchOrDefault(
                license => new Dictionary<string, object>
                {
                    ["License"] = GetLicenseType(license),
                    ["Main License App ID"] = license.App?.Id
                },
                Empty);

        private static string GetLicenseType(LicenseBase license)
        {
            switch (license.Type)
            {
                case LicenseType.Trial:
                    return "trial";

                case LicenseType.Free:
                    return "free";

                // Paid licenses whose subscription type ends with "-trial" count as trial: Paid
                // with "pro-trial" reports "trial". This guard must stay before the plain Paid
                // case, which would otherwise catch them.
                case LicenseType.Paid when license.SubscriptionType.EndsWith("-trial"):
                    return "trial";

                case LicenseType.Paid:
                    return "paid";

                default:
                    // Unlisted types are reported with their value in the text rather than
                    // rejected.
                    return $"unknown type {license.Type}";
            }
        }
    }
}
