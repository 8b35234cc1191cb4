/*
 * Appends query parameters to a URL through a fluent builder. Each public method reads one source,
 * such as the translator, user settings or experiment service, adds name/value pairs through the
 * inherited Add overloads, and returns the same instance so calls can be chained. AddCustomParams
 * adds the caller's parameters and then, depending on the URL type, experiment connect-web
 * parameters, the umbrella design colour, experiment groups and the Windows Store flag. Experiment
 * data is fetched once per call and shared by the steps that need it. A missing service or
 * response gives an empty list rather than an error.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Url
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Web;
    using Acp.Resources.ConnectClient;
    using Dalrotia.Spotlight.Common.ProductLabel.Base;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Core.Enums;
    using DryIocAttributes;
    using Serilog;

    using Common.Interface.Settings;
    using Common.Url;
    using Dalrotia.Spotlight.Common.Utils.Experiments;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Utils.Settings;

    /// <summary>
    /// Registered with transient reuse in DryIoc, so each resolution gets a new builder and the
    /// parameters it collects are not shared between callers.
    /// </summary>
    [ExportEx(typeof(IExtendedUrlQueryBuilder))]
    [TransientReuse]
    public class ExtendedUrlQueryBuilder : UrlQueryBuilder, IExtendedUrlQueryBuilder
    {
        /// <summary>
        /// Query key for the experiment-group summary, used both by AddExperimentGroup and by the
        /// plans-page step of AddCustomParams.
        /// </summary>
        public const string ExperimentGroupsParameterName = "experiment_groups";

        private readonly ICurrentUserSettings _settings;
        private readonly IExperimentServiceClient _experimentService;
        private readonly IPlansPageExperimentGroupsInfoProvider _plansPageExperimentGroupsInfoProvider;
        private readonly IDownloadSource _downloadSource;
        private readonly IUmbrellaDesignExperiment _umbrellaExperiment;
        private readonly ITranslator _translator;
        private readonly IPageLookup _pageLookup;
        /// <summary>
        /// Logs under the interface type and the UI component; it is used only when AddCustomParams
        /// fails.
        /// </summary>
        private readonly ILogger _logger = LoggerFactory.GetLogger(typeof(IExtendedUrlQueryBuilder), Component.UI);


        public ExtendedUrlQueryBuilder(ICurrentUserSettings settings,
            IExperimentServiceClient experimentService,
            IPlansPageExperimentGroupsInfoProvider plansPageExperimentGroupsInfoProvider,
            IDownloadSource downloadSource,
            IUmbrellaDesignExperiment umbrellaExperiment,
            ITranslator translator,
            IPageLookup pageLookup)
        {
            _settings = settings;
            _experimentService = experimentService;
            _plansPageExperimentGroupsInfoProvider = plansPageExperimentGroupsInfoProvider;
            _downloadSource = downloadSource;
            _umbrellaExperiment = umbrellaExperiment;
            _translator = translator;
            _pageLookup = pageLookup;
        }

        /// <summary>
        /// Region tags are kept whole because the bare language code cannot tell them apart:
        /// "zh-CN" and "zh-TW" would both give "zh". So "pt-BR" is sent as "pt-br", while "de-DE"
        /// is sent as just "de".
        /// </summary>
        public IExtendedUrlQueryBuilder AddLanguage()
        {
            string language;
            var languageFromTranslator = _translator.CurrentLanguage.IetfLanguageTag.ToLower();
            // The check runs on the lowercased tag, so "ZH-TW" and "zh-tw" match alike.
            var isMultipleLanguageRegion = languageFromTranslator == "pt-br" || languageFromTranslator == "zh-cn" || languageFromTranslator == "zh-tw";
            if (isMultipleLanguageRegion)
            {
                language = _translator.CurrentLanguage.IetfLanguageTag.ToLower();
            }
            else
            {
                language = _translator.CurrentLanguage.TwoLetterISOLanguageName;
            }

            Add("lang", language, false);
            return this;
        }

        /// <summary>
        /// Maps the source to its fixed query value through the local function. None still adds
        /// "source" with an empty value, and an enum value without a case throws ArgumentException
        /// before anything is added.
        /// </summary>
        public IExtendedUrlQueryBuilder AddSource(UrlSource source)
        {
            string GetSourceAsString()
            {
                switch (source)
                {
                    case UrlSource.None:
                        return string.Empty;
                    case UrlSource.BecomeProUpsell:
                        return "av_pro_ipm";
                    case UrlSource.StartTrialUpsell:
                        return "start_trial";
                    case UrlSource.GetSupport:
                        return "get_support";
                    case UrlSource.GetPrime:
                        return "get_prime";
                    case UrlSource.GetPro:
                        return "get_pro";
                    case UrlSource.SmartScan:
                        return "smart_scan";
                    case UrlSource.Antivirus:
                        return "antivirus";
                    case UrlSource.Optimizer:
                        return "optimizer";
                    case UrlSource.GameBooster:
                        return "game_booster";
                    case UrlSource.Tile:
                        return "tile";
                    case UrlSource.Vpn:
                        return "vpn";
                    case UrlSource.Updater:
                        return "updater";
                    case UrlSource.YearlyBanner:
                        return "yearly_banner";
                    case UrlSource.Onboarding:
                        return "onboarding";
                    case UrlSource.RenewIpmLicenseUpsell:
                        return "renew_ipm";
                    case UrlSource.IdentityAssistant:
                        return "identity_assistant";
                    case UrlSource.NoCacheUrl:
                        return "ncp";
                    default:
                        throw new ArgumentException($"Unknown {nameof(source)} {source}.", nameof(source));
                }
            }

            Add("source", GetSourceAsString(), false);
            return this;
        }

        public IExtendedUrlQueryBuilder AddTheme()
        {
            // Read the setting value with "Dark" default value
            var colorScheme = _settings.Read(SettingsSections.UserInterface, "ColorScheme", "Dark");

            // if settings value is not kept in ColorScheme enum, use "Dark" default value.
            colorScheme = EnumValues.Contains<ColorScheme>(colorScheme) ? colorScheme : "Dark";

            // The value is sent in lowercase, so the default "Dark" becomes "dark".
            Add("theme", colorScheme?.ToLower(), false);
            return this;
        }

        public IExtendedUrlQueryBuilder AddDebug()
        {
            // Only the exact value 1 turns this on; the default 0 or any other number leaves the
            // URL without a debug parameter.
            if (_settings.Read(SettingsSections.Debug, "DebugUrl", 0) == 1)
            {
                Add("debug", "true", false);
            }
            return this;
        }

        /// <summary>
        /// Each call asks the experiment service afresh. A null service or a null response yields
        /// an empty list, which is passed to the groups provider as is.
        /// </summary>
        public IExtendedUrlQueryBuilder AddExperimentGroup()
        {
            var experiments = _experimentService?.GetExperiments()?.Experiments ?? new List<Experiment>();
            AddExperimentGroupParams(experiments);
            return this;
        }

        public IExtendedUrlQueryBuilder AddStartTimeStamp()
        {
            this.AddStartTimeStampImpl();
            return this;
        }

        /// <summary>
        /// The steps run in a fixed order inside one try block. If any step throws, the error is
        /// logged with the URL type, parameters already added stay in the query, the remaining
        /// steps are skipped, and the builder is still returned.
        /// </summary>
        public IExtendedUrlQueryBuilder AddCustomParams(UrlParams urlParams)
        {
            try
            {
                Add(urlParams.Params);

                // Fetched once here and passed to both experiment steps, so they work from the
                // same list.
                var experiments = _experimentService?.GetExperiments()?.Experiments ?? new List<Experiment>();
                AddConnectWebParams(urlParams, experiments);

                AddUmbrellaDesignExperimentParams();
                AddPlansPageExperimentGroupParams(urlParams, experiments);
                AddDownloadSourceUrlParams();
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unable to add custom parameters for {Type}", urlParams.Type);
            }

            return this;
        }

        /// <summary>
        /// Each experiment may contribute several name/value pairs, and each value is URL-encoded
        /// before it is added. Nothing is added for URL types that are not plans pages.
        /// </summary>
        private void AddConnectWebParams(UrlParams urlParams, IList<Experiment> experiments)
        {
            if (!IsConnectWebUrl(urlParams.Type))
            {
                return;
            }

            experiments
                .SelectMany(e => e.GetConnectWebParameters())
                .ForEach(p => Add(p.name, WebUtility.UrlEncode(p.value), false));
        }

        /// <summary>
        /// The experiments' connect-web parameters go to the plans pages, the pages of the web shop.
        /// </summary>
        private bool IsConnectWebUrl(UrlType urlType) => _pageLookup.IsPlansUrlType(urlType);

        private void AddUmbrellaDesignExperimentParams()
        {
            if (_umbrellaExperiment.IsActive)
            {
                // Uses the tuple overload of Add, unlike the other steps.
                Add(("cta_color", _umbrellaExperiment.CtaColor));
            }
        }

        /// <summary>
        /// The provider decides per URL type whether groups are sent; when it declines, the
        /// experiments are ignored.
        /// </summary>
        private void AddPlansPageExperimentGroupParams(UrlParams urlParams, IList<Experiment> experiments)
        {
            if (!_plansPageExperimentGroupsInfoProvider.ShouldAddExperimentsGroupsInfo(urlParams.Type))
            {
                return;
            }

            this.AddExperimentGroupParams(experiments);
        }

        /// <summary>
        /// BuildExperimentGroupsInfo returns an optional string. The parameter is added,
        /// URL-encoded, only when a value is present, and this is the one call here that passes
        /// true as Add's last argument.
        /// </summary>
        private void AddExperimentGroupParams(IList<Experiment> experiments)
        {
            _plansPageExperimentGroupsInfoProvider.BuildExperimentGroupsInfo(experiments)
                .MatchSome(result => Add(ExperimentGroupsParameterName, WebUtility.UrlEncode(result), true));
        }

        private void AddDownloadSourceUrlParams()
        {
            // Adds the flag only for the Windows Store download source; other sources add nothing.
            if (_downloadSource.IsWindowsStore)
            {
                Add("winstore", "true", false);
            }
        }
    }
}
