/*
 * Builds the UrlParams that select and parameterise a target page, for purchase (upsell) and
 * onboarding URLs. For purchases, the main license decides the URL type through a fixed order of
 * checks, and a source-to-type converter is the fallback. The query is then filled in this order:
 * timestamp, install date, type-specific pairs, license id, identity feature flag,
 * cascading-message pairs, and finally the caller's extras. Onboarding takes only the caller's
 * pairs plus the install date. Each result carries its chosen Type and Source alongside the query.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Networking.Web;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    /// <summary>
    /// This creates specific Url params for the desired target Url.
    /// </summary>
    [ExportEx(typeof(IUrlParamsFactory))]
    public class UrlParamsFactory : IUrlParamsFactory
    {
        #region Private fields

        private readonly ILicenseServiceClient _licenseServiceClient;
        private readonly IZalneTiaFeature _zalneTiaFeature;
        private readonly IPaidPromoSpecification _paidPromoSpecification;
        private readonly ICascadingMessagesUrlParamsServiceClient _cascadingUrlParamsService;
        private readonly IProductFeatureSet _featureSet;
        private readonly IUrlSourceToTypeConverter _sourceToTypeConverter;
        private readonly IUnresolvedIssuesParameterProvider _unresolvedIssuesParameterProvider;
        private readonly ISpotlightInstallationDate _installationDate;

        #endregion

        #region Constructor

        public UrlParamsFactory(
            ILicenseServiceClient licenseServiceClient,
            IZalneTiaFeature zalneTiaFeature,
            IPaidPromoSpecification paidPromoSpecification,
            ICascadingMessagesUrlParamsServiceClient cascadingUrlParamsService,
            IProductFeatureSet featureSet,
            IUrlSourceToTypeConverter sourceToTypeConverter,
            IUnresolvedIssuesParameterProvider unresolvedIssuesParameterProvider,
            ISpotlightInstallationDate installationDate)
        {
            _licenseServiceClient = licenseServiceClient;
            _zalneTiaFeature = zalneTiaFeature;
            _paidPromoSpecification = paidPromoSpecification;
            _cascadingUrlParamsService = cascadingUrlParamsService;
            _featureSet = featureSet;
            _sourceToTypeConverter = sourceToTypeConverter;
            _unresolvedIssuesParameterProvider = unresolvedIssuesParameterProvider;
            _installationDate = installationDate;
        }

        #endregion Constructor

        #region IUrlParamsFactory implementation

        public UrlParams CreatePurchaseUrlParams(
            UrlSource source,
            string module = null,
            IReadOnlyDictionary<string, string> additionalParameters = null)
        {
            var mainLicense = _licenseServiceClient.GetMainLicense()?.License;
            // The license rules pick the type first and the converter result is the fallback.
            // Because it is passed as an argument, the converter runs on every call.
            var urlType = GetLicenseUrlType(mainLicense, source).ValueOr(_sourceToTypeConverter.Convert(source));

            // A null additionalParameters becomes an empty dictionary, so GetUpsellUrlParams can
            // iterate it without a check.
            return new UrlParams(GetUpsellUrlParams(source, urlType, mainLicense, module, additionalParameters ?? new Dictionary<string, string>()))
            {
                Type = urlType,
                Source = source
            };
        }

        public UrlParams CreateOnboardingUrlParams(
            IReadOnlyDictionary<string, string> additionalParameters = null)
        {
            // A plain UrlQueryBuilder, so the language, theme and experiment defaults of the
            // extended builder are not added here.
            var query = new UrlQueryBuilder();

            if (additionalParameters != null)
            {
                additionalParameters.ForEach(parameter => query.Add(parameter.Key, parameter.Value));
            }

            AddInstallDate(query);

            return new UrlParams(query.Build())
            {
                Type = UrlType.Onboarding,
                Source = UrlSource.Onboarding
            };
        }

        #endregion IUrlParamsFactory implementation

        #region Private methods

        private IReadOnlyQueryParameterCollection GetUpsellUrlParams(
            UrlSource source,
            UrlType urlType,
            LicenseInformation mainLicense,
            string module,
            IReadOnlyDictionary<string, string> additionalParameters)
        {
            var query = new UrlQueryBuilder();
            // Current UTC time as Unix milliseconds, recorded when the parameters are built.
            query.Add("startTimestamp", DateTime.UtcNow.ToUnixTimeMilliseconds().ToString());
            AddInstallDate(query);
            // Example: for PLANS_UPSELL from Vpn the query gets highlight=vpn. From an unmapped
            // source the highlight is empty and Add drops it.
            switch (urlType)
            {
                case UrlType.PLANS_UPSELL:
                    query.Add("highlight", GetPlansUpsellPageHighlight(source));
                    break;
                case UrlType.PREMIUM_PLANS_UPSELL:
                case UrlType.FEATURE_UPSELL:
                    // module is optional here; a null or empty module is dropped, leaving only
                    // basic_plan=antivirus.
                    query.Add(
                        ("basic_plan", "antivirus"),
                        ("module", module));
                    break;
                case UrlType.FEATURE_UPSELL_PLANS_OFFER:
                    query.Add(
                        ("plans_offer", "ipm_antivirus"),
                        ("module", module));
                    break;
                case UrlType.PLANS_RENEW:
                    query.Add("plans_offer", "renew");
                    break;
                default:
                    // Mixes a named pair with the tuple from the unresolved-issues provider;
                    // either is skipped if its value is empty.
                    query.Add(
                        ("module", module),
                        _unresolvedIssuesParameterProvider.Get(source));
                    break;
            }

            // Runs after the type-specific pairs and before the caller's extras, which may supply
            // their own license_id instead.
            AddLicenseId(query, mainLicense, additionalParameters);
            // The pair is a fixed value, added only when the feature set contains
            // IntegratedIdentityAssistant.
            if (_featureSet.Contains("IntegratedIdentityAssistant"))
            {
                query.Add("breach_monitor", "test");
            }

            // Pairs from the cascading-messages service follow, in the order the service returns
            // them.
            _cascadingUrlParamsService.GetUrlParameters().Parameters.ForEach(parameter => query.Add(parameter.Item1, parameter.Item2));

            // The caller's extras are added last, after every generated pair.
            additionalParameters.ForEach(parameter => query.Add(parameter.Key, parameter.Value));

            return query.Build();
        }

        private void AddInstallDate(UrlQueryBuilder query)
        {
            // Added only when the installation date is known; it is converted to UTC Unix
            // milliseconds.
            _installationDate.Value.MatchSome(
                installDate => query.Add("install_date", installDate.ToUniversalTime().ToUnixTimeMilliseconds().ToString()));
        }

        private void AddLicenseId(
            UrlQueryBuilder query,
            LicenseInformation mainLicense,
            IReadOnlyDictionary<string, string> additionalParameters)
        {
            // If the caller passes license_id, the generated one is skipped, so the caller's value
            // is the only one in the query.
            var licenseIdIsAlreadyAdded = additionalParameters != null && additionalParameters.ContainsKey("license_id");
            if (licenseIdIsAlreadyAdded)
            {
                return;
            }

            // With no main license, no license_id is added.
            if (mainLicense != null)
            {
                query.Add("license_id", mainLicense.LicenseId);
            }
        }

        /// <summary>
        /// Only these four sources have a highlight. Every other source returns empty, which
        /// results in no highlight pair.
        /// </summary>
        private static string GetPlansUpsellPageHighlight(UrlSource source)
        {
            switch (source)
            {
                case UrlSource.Optimizer:
                    return "optimizer";
                case UrlSource.Updater:
                    return "updater";
                case UrlSource.Vpn:
                    return "vpn";
                case UrlSource.IdentityAssistant:
                    return "identity_assistant";
            }

            return string.Empty;
        }

        /// <summary>
        /// The checks run in order and the first match wins. None means the caller falls back to
        /// the converter. mainLicense may be null and is passed to each check as is.
        /// </summary>
        private Maybe<UrlType> GetLicenseUrlType(LicenseInformation mainLicense, UrlSource urlSource)
        {
            // Renew always goes through the converter, whatever the license state.
            if (urlSource == UrlSource.RenewIpm)
            {
                return Maybe.None;
            }

            // Identity Assistant gets its plans page before any license check runs.
            if (urlSource == UrlSource.IdentityAssistant)
            {
                return UrlType.PlansUpsellIdentityAssistant;
            }

            // Takes precedence over both paid-promo checks below.
            if (_zalneTiaFeature.IsActive(mainLicense))
            {
                return UrlType.IPM_CB;
            }

            if (_paidPromoSpecification.IsMonthlyPrime(mainLicense))
            {
                return UrlType.MonthlyPrimePurchase;
            }

            // Reached only when the license is not a monthly prime license.
            if (_paidPromoSpecification.IsPaidNotPrime(mainLicense))
            {
                return UrlType.PLANS_UPSELL;
            }

            return Maybe.None;
        }

        #endregion Private methods
    }
}
