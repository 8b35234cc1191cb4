/*
 * Turns an App and its LicenseBase into a LicenseInformation: it first builds the AppInformation
 * from the app, then copies the license fields across. Create guards both inputs against null
 * before any step runs. Every license it builds is logged at Information level with its ID, type,
 * subscription and app details.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [ExportEx(typeof(ILicenseInformationFactory))]
    internal class LicenseInformationFactory : ILicenseInformationFactory
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<LicenseInformationFactory>();

        public LicenseInformation Create(App app, LicenseBase license)
        {
            Guard.NotNull(app, nameof(app));
            Guard.NotNull(license, nameof(license));
            var appInformation = CreateAppInformation(app, license);
            return CreateLicenseInformation(license, license.LicenseId, appInformation);
        }

        private static AppInformation CreateAppInformation(App app, LicenseBase license)
        {
            // DisplayText and UpgradeText stay null when the app has no Resource. LicenseType
            // holds the lower-cased enum name, so LicenseType.PRO is stored as "pro".
            return new AppInformation
            {
                AppType = app.Type,
                Id = app.Id,
                Prototype = app.Prototype,
                DisplayText = app.Resource?.Name,
                LicenseType = license.Type.ToString().ToLower(),
                Upgradeable = app.IsUpgradeable,
                UpgradeText = app.Resource?.UpgradeText
            };
        }

        private LicenseInformation CreateLicenseInformation(LicenseBase license, string licenseId, AppInformation app)
        {
            // Logged before the object is built, using structured placeholders that Serilog
            // records as named properties.
            _logger.Information(
                "License information. Id: '{LicenseId}' Type: '{LicenseType}' Subscription: '{Subscription}'. App Id: '{AppId}' Name: '{AppName}'",
                licenseId, license.Type, license.Subscription, app?.Id, app?.DisplayText);
            // Dates, subscription, runtime and device limit are copied unchanged, so later expiry
            // checks on the result see the same values as the source license.
            return new LicenseInformation
            {
                LicenseId = licenseId,
                CreationDate = license.CreationDate,
                ExpirationDate = license.ExpirationDate,
                ModifyDate = license.ModifyDate,
                Subscription = license.Subscription,
                Type = license.Type,
                SubscriptionType = license.SubscriptionType,
                Expired = license.Expired,
                DevicesLimit = license.DevicesLimit,
                Runtime = license.Runtime,
                RuntimeUnit = license.RuntimeUnit,
                IsBetaOtc = license.IsBetaOtc,
                RenewalLink = license.RenewalLink,
                CampaignAcronym = license.CampaignAcronym,
                App = app
            };
        }
    }
}
