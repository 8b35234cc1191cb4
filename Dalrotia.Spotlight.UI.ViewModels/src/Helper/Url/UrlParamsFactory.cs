/*
 * Builds query parameters for three kinds of pages: purchase or upsell pages, the onboarding page
 * and the app store checkout. Each public method creates a fresh UrlQueryBuilder, adds a start
 * time stamp first, and then adds page-specific values drawn from the main license, the feature
 * set, the cascading-message service, the installation date and the experiments. The result is
 * wrapped in UrlParams with a Type and, for two of the three methods, a Source. On the purchase
 * path, the page type is picked first and then decides which parameters GetUpsellUrlParams adds.
 * The instance holds only injected services and keeps no state between calls.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Url
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using Acp.Resources.ConnectClient;
    using Dalrotia.Acp.Resources.Common;
    using Dalrotia.Functional;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Networking.Url;
    using Dalrotia.Spotlight.Common.Utils.Timer;
    using DryIocAttributes;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Common.Url;
    using Dalrotia.Spotlight.Common.Utils.Features;

    /// <summary>
    /// Builds the query parameters for upsell, onboarding and app store pages from the license,
    /// features and experiments.
    /// </summary>
    [ExportEx(typeof(IUrlParamsFactory))]
    public class UrlParamsFactory : IUrlParamsFactory
    {
        /// <summary>
        /// Read on each purchase and app store call; when there is no main license, the license is
        /// null, so no license_id is added and the license checks receive null.
        /// </summary>
        private readonly ILicenseServiceClient _licenseServiceClient;
        private readonly IZalneTiaFeature _zalneTiaFeature;
        private readonly IPaidPromoSpecification _paidPromoSpecification;
        private readonly ICascadingMessagesUrlParamsServiceClient _cascadingUrlParamsService;
        private readonly IReadOnlyProductFeatureSet _featureSet;
        private readonly IUrlSourceToTypeConverter _sourceToTypeConverter;
        private readonly IUnresolvedIssuesParameterProvider _unresolvedIssuesParameterProvider;
        private readonly ISpotlightInstallationDate _installationDate;
        private readonly IExperimentServiceClient _experimentService;
        /// <summary>
        /// Used only on the onboarding path, to turn the current experiments into one encoded
        /// parameter.
        /// </summary>
        private readonly IPlansPageExperimentGroupsInfoProvider _plansPageExperimentGroupsInfoProvider;

        public UrlParamsFactory(ILicenseServiceClient licenseServiceClient,
            IZalneTiaFeature zalneTiaFeature,
            IPaidPromoSpecification paidPromoSpecification,
            ICascadingMessagesUrlParamsServiceClient cascadingUrlParamsService,
            IReadOnlyProductFeatureSet featureSet,
            IUrlSourceToTypeConverter sourceToTypeConverter,
            IUnresolvedIssuesParameterProvider unresolvedIssuesParameterProvider,
            ISpotlightInstallationDate installationDate,
            IExperimentServiceClient experimentService,
            IPlansPageExperimentGroupsInfoProvider plansPageExperimentGroupsInfoProvider)
        {
            _licenseServiceClient = licenseServiceClient;
            _zalneTiaFeature = zalneTiaFeature;
            _paidPromoSpecification = paidPromoSpecification;
            _cascadingUrlParamsService = cascadingUrlParamsService;
            _featureSet = featureSet;
            _sourceToTypeConverter = sourceToTypeConverter;
            _unresolvedIssuesParameterProvider = unresolvedIssuesParameterProvider;
            _installationDate = installationDate;
            _experimentService = experimentService;
            _plansPageExperimentGroupsInfoProvider = plansPageExperimentGroupsInfoProvider;
        }

        /// <summary>
        /// Resolves the page type once and uses it twice: to choose the type-specific parameters
        /// and as the Type of the returned UrlParams.
        /// </summary>
        public UrlParams CreatePurchaseUrlParams(UrlSource source, string module = null, IReadOnlyDictionary<string, string> additionalParameters = null)
        {
            // Null when GetMainLicense returns null.
            var mainLicense = _licenseServiceClient.GetMainLicense()?.License;
            // Rules tied to the license take priority; the source-to-type conversion is used only
            // when they give no type.
            var type = GetLicenseUrlType(mainLicense, source).ValueOr(_sourceToTypeConverter.Convert(source));

            // A null dictionary becomes an empty one, because GetUpsellUrlParams calls ForEach on
            // it without a null check.
            return new UrlParams(GetUpsellUrlParams(source, type, mainLicense, module, additionalParameters ?? new Dictionary<string, string>()))
            {
                // Source is None whenever the caller's dictionary has a "source" key; with a null
                // dictionary, or one without that key, the given source is kept.
                Type = type,
                Source = additionalParameters != null && additionalParameters.ContainsKey("source") ? UrlSource.None : source
            };
        }

        /// <summary>
        /// Needs no license and no type conversion; the Type and Source are fixed to the onboarding
        /// values whatever parameters are passed.
        /// </summary>
        public UrlParams CreateOnboardingUrlParams(IReadOnlyDictionary<string, string> additionalParameters = null)
        {
            var query = new UrlQueryBuilder();

            // Caller parameters are added first, before the time stamp, install date and
            // experiment groups.
            additionalParameters?.ForEach(parameter => query.Add(parameter.Key, parameter.Value, false));
            query.AddStartTimeStamp();
            this.AddInstallDate(query);
            // Experiment groups are added last on this path and are never added on the purchase or
            // app store paths.
            this.AddPlansPageExperimentGroupParams(query);

            return new UrlParams(query.Build())
            {
                Type = UrlType.OnboardingPage,
                Source = UrlSource.Onboarding
            };
        }

        /// <summary>
        /// Adds no install date, no cascading parameters and no Source, unlike the purchase path.
        /// </summary>
        public UrlParams CreateAppStoreUrlParams(bool noCache = false)
        {
            var license = _licenseServiceClient.GetMainLicense()?.License;
            var urlQueryBuilder = new UrlQueryBuilder();
            urlQueryBuilder.AddStartTimeStamp();
            // No additional parameters are passed, so license_id is added whenever a main license
            // exists.
            AddLicenseId(urlQueryBuilder, license, null);

            if (noCache)
            {
                AddNoCache(urlQueryBuilder);
            }
            return new UrlParams(urlQueryBuilder.Build()) {Type = UrlType.AppStoreCheckout};
        }

        /// <summary>
        /// Parameters are added in this order: time stamp, install date, type-specific values,
        /// license_id, breach_monitor, cascading parameters, and finally the caller's entries. For
        /// example, PlansUpsellPage with source Vpn adds highlight=vpn.
        /// </summary>
        private IReadOnlyQueryParameterCollection GetUpsellUrlParams(UrlSource source, UrlType urlType, LicenseInformation mainLicense, string module, IReadOnlyDictionary<string, string> additionalParameters)
        {
            var query = new UrlQueryBuilder();
            query.AddStartTimeStamp();
            this.AddInstallDate(query);

            switch (urlType)
            {
                case UrlType.PlansUpsellPage:
                    // Sources with no matching feature give an empty highlight value.
                    query.Add("highlight", GetPlansUpsellPageHighlight(source));
                    break;
                case UrlType.AntivirusUpsellPage:
                case UrlType.AntivirusProUpsellPage:
                    // The module is passed as given, including null from the default argument of
                    // CreatePurchaseUrlParams.
                    query.Add(("basic_plan", "antivirus"), ("module", module));
                    break;
                case UrlType.IpmAntivirusUpsellPage:
                    query.Add(("plans_offer", "ipm_antivirus"), ("module", module));
                    break;
                case UrlType.RenewIpmUpsellPage:
                    query.Add("plans_offer", "renew");
                    break;
                // Catches every type without its own case, including the three license-driven
                // types IdentityAssistantUpsellPage, BecomeAProStartTrialUpsellPage and
                // MonthlyPrimeToPrimeUpsellPage.
                default:
                    query.Add(("module", module));
                    // Only the default page types get the unresolved-issues parameters for the
                    // source.
                    query.Add(_unresolvedIssuesParameterProvider.Get(source));
                    break;
            }

            // The caller's dictionary is passed in so that a caller-supplied license_id suppresses
            // the main license id.
            AddLicenseId(query, mainLicense, additionalParameters);
            // Compared with true because Contains may return a nullable bool; null is treated as
            // absent.
            if (_featureSet.Contains("IntegratedIdentityAssistant") == true)
            {
                query.Add("breach_monitor", "test");
            }

            // Fetched from the service on every call; each tuple supplies the key as Item1 and the
            // value as Item2.
            _cascadingUrlParamsService.GetUrlParameters().Parameters
                .ForEach(parameter => query.Add(parameter.Item1, parameter.Item2));

            // Caller parameters are added last, after cascading and license parameters.
            additionalParameters.ForEach(parameter => query.Add(parameter.Key, parameter.Value));

            return query.Build();
        }

        /// <summary>
        /// When the installation date has a value, it is converted to UTC and then to Unix
        /// milliseconds as a decimal string. For example, one second after the epoch gives "1000".
        /// With no value, nothing is added.
        /// </summary>
        private void AddInstallDate(UrlQueryBuilder query)
        {
            _installationDate.Value
                .MatchSome(installDate => query.Add("install_date", installDate.ToUniversalTime().ToUnixTimeMilliseconds().ToString()));
        }

        /// <summary>
        /// Adds license_id only when the caller did not supply one and a main license exists.
        /// </summary>
        private static void AddLicenseId(UrlQueryBuilder query, LicenseInformation mainLicense, IReadOnlyDictionary<string, string> additionalParameters)
        {
            // A license_id passed by the caller wins, so the main license id is not added beside
            // it.
            if (additionalParameters != null && additionalParameters.ContainsKey("license_id"))
            {
                return;
            }

            if (mainLicense != null)
            {
                query.Add("license_id", mainLicense.LicenseId);
            }
        }

        /// <summary>
        /// Reached only from CreateAppStoreUrlParams when noCache is true.
        /// </summary>
        private static void AddNoCache(UrlQueryBuilder query)
        {
            query.Add("no_cache", "true");
        }

        private void AddPlansPageExperimentGroupParams(UrlQueryBuilder query)
        {
            // A null service, a null response or a null experiment list all fall back to an empty
            // list, so the provider always receives a list.
            var experiments = _experimentService?.GetExperiments()?.Experiments ?? new List<Experiment>();

            // The provider's string is URL-encoded before it is added; when the provider gives no
            // result, the parameter is left out.
            _plansPageExperimentGroupsInfoProvider.BuildExperimentGroupsInfo(experiments)
                .MatchSome(result => query.Add(ExtendedUrlQueryBuilder.ExperimentGroupsParameterName,
                    WebUtility.UrlEncode(result), true));
        }

        /// <summary>
        /// Maps the four feature sources to their highlight names.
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
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns None to let CreatePurchaseUrlParams fall back to the source converter; otherwise
        /// the type returned here replaces the converted one.
        /// </summary>
        private Maybe<UrlType> GetLicenseUrlType(LicenseInformation mainLicense, UrlSource urlSource)
        {
            // Renewal always uses the converter's type, even for licenses that match the checks
            // below.
            if (urlSource == UrlSource.RenewIpmLicenseUpsell)
            {
                return Maybe.None;
            }

            // The IdentityAssistant source wins over every license check. For example, a monthly
            // prime license with this source still gets IdentityAssistantUpsellPage.
            if (urlSource == UrlSource.IdentityAssistant)
            {
                return UrlType.IdentityAssistantUpsellPage;
            }

            // Order matters: a license that matches more than one check gets the first matching
            // type.
            if (_zalneTiaFeature.IsActive(mainLicense))
            {
                return UrlType.BecomeAProStartTrialUpsellPage;
            }

            if (_paidPromoSpecification.IsMonthlyPrime(mainLicense))
            {
                return UrlType.MonthlyPrimeToPrimeUpsellPage;
            }

            if (_paidPromoSpecification.IsPaidNotPrime(mainLicense))
            {
                return UrlType.PlansUpsellPage;
            }

            return Maybe.None;
        }
    }
}
