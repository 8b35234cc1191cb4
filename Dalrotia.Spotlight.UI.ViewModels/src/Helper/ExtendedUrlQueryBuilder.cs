/*
 * Builds page-URL query strings by appending shared parameters to the inherited query builder:
 * language, source tag, theme, a debug flag, and experiment and install-source data. Each public
 * method adds its pairs and returns the same builder, so calls can be chained in any order before
 * Build. AddCustomParams copies the caller's parameters first. It then fetches the experiment list
 * once and hands it to the connect-web and plans-page steps, and adds the umbrella colour and
 * Windows Store flag. Empty values are usually dropped by the base Add; experiment_groups is the
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Security;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    /// <summary>
    /// This Url query builder adds some default parameters like language, theme, etc to be used for all page urls.
    /// </summary>
    [ExportEx(typeof(IExtendedUrlQueryBuilder))]
    [TransientReuse]
    public partial class ExtendedUrlQueryBuilder : UrlQueryBuilder, IExtendedUrlQueryBuilder
    {
        #region Constants

        /// <summary>
        /// Query key for the plans-page experiment groups value, the one pair in this class added
        /// with empty values allowed.
        /// </summary>
        public const string ExperimentGroupsParameterName = "experiment_groups";

        #endregion Constants

        #region Private fields

        private readonly ISettings _settings;
        private readonly IExperimentServiceClient _experimentService;
        private readonly IPlansPageExperimentGroupsInfoProvider _plansPageExperimentGroupsInfoProvider;
        private readonly IDownloadSource _downloadSource;
        private readonly IUmbrellaDesignExperiment _umbrellaExperiment;
        private readonly ITranslator _translator;
        /// <summary>
        /// Used only by AddCustomParams, to record exceptions that it swallows.
        /// </summary>
        private readonly ILogger _logger = LoggerFactory.GetLogger(typeof(IExtendedUrlQueryBuilder));

        #endregion Private fields

        #region Constructor

        public ExtendedUrlQueryBuilder(
            IUserSettings settings,
            IExperimentServiceClient experimentService,
            IPlansPageExperimentGroupsInfoProvider plansPageExperimentGroupsInfoProvider,
            IDownloadSource downloadSource,
            IUmbrellaDesignExperiment umbrellaExperiment,
            ITranslator translator)
        {
            _settings = settings;
            _experimentService = experimentService;
            _plansPageExperimentGroupsInfoProvider = plansPageExperimentGroupsInfoProvider;
            _downloadSource = downloadSource;
            _umbrellaExperiment = umbrellaExperiment;
            _translator = translator;
        }

        #endregion Constructor

        #region IExtendedUrlQueryBuilder Members

        public IExtendedUrlQueryBuilder AddLanguage()
        {
            // The lowercased tag is only compared against the three regional variants below.
            var languageParameter = _translator.CurrentLanguage.IetfLanguageTag.ToLower();
            string language;
            // Example: "pt-BR" gives lang=pt-br and "zh-TW" gives lang=zh-tw. Any other language
            // falls to its two-letter name (for instance lang=de), so its regional variants are
            // not told apart.
            if (languageParameter == "pt-br" || languageParameter == "zh-cn" || languageParameter == "zh-tw")
            {
                language = _translator.CurrentLanguage.IetfLanguageTag.ToLower();
            }
            else
            {
                language = _translator.CurrentLanguage.TwoLetterISOLanguageName;
            }

            Add("lang", language);
            return this;
        }

        public IExtendedUrlQueryBuilder AddSource(UrlSource source)
        {
            // Local function that maps the enum to its query value. An unlisted value throws
            // ArgumentException, which this method does not catch, so it reaches the caller.
            string GetSourceAsString()
            {
                switch (source)
                {
                    case UrlSource.NoRef:
                        // NoRef yields an empty string, and Add drops empty values by default, so
                        // no source pair is added.
                        return string.Empty;
                    case UrlSource.AvPro_Ipm:
                        return "av_pro_ipm";
                    case UrlSource.StartTrial:
                        return "start_trial";
                    case UrlSource.GetSupport:
                        return "get_support";
                    case UrlSource.GetPrime:
                        return "get_prime";
                    case UrlSource.SmartScan:
                        return "smart_scan";
                    case UrlSource.Antivirus:
                        return "antivirus";
                    case UrlSource.Optimizer:
                        return "optimizer";
                    case UrlSource.Game_Booster:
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
                    case UrlSource.RenewIpm:
                        return "renew_ipm";
                    case UrlSource.IdentityAssistant:
                        return "identity_assistant";
                    case UrlSource.NcpPopup:
                        return "ncp";
                    default:
                        throw new ArgumentException($"Unknown {nameof(source)} {source}.", nameof(source));
                }
            }

            Add("source", GetSourceAsString());
            return this;
        }

        public IExtendedUrlQueryBuilder AddTheme()
        {
            // A missing setting reads as "Dark".
            string themeAsString =
                _settings.Read<string>(SettingsSections.UserInterface, "ColorScheme", "Dark");
            // A value that fails the ColorScheme check is replaced by "Dark", and the result is
            // lowercased, so a stored "Dark" ends up as theme=dark.
            themeAsString = themeAsString.Contains<ColorScheme>() ? themeAsString : "Dark";

            Add("theme", themeAsString?.ToLower());
            return this;
        }

        public IExtendedUrlQueryBuilder AddDebug()
        {
            // Only the exact value 1 enables the flag; the default 0 or any other number leaves
            // the query unchanged.
            if (_settings.Read(SettingsSections.Advanced, "DebugUrl", 0) == 1)
            {
                Add("debug", "true");
            }

            return this;
        }

        /// <summary>
        /// An exception at any step is logged and swallowed. Pairs added before the failure stay,
        /// and the builder is still returned, so a partial query is possible.
        /// </summary>
        public IExtendedUrlQueryBuilder AddCustomParams(UrlParams urlParams)
        {
            try
            {
                Add(urlParams.Params);
                // A null service or a null response gives an empty list, so the connect-web and
                // plans-page steps run with no experiments instead of failing.
                var experiments = _experimentService?.GetExperiments()?.Experiments ??
                                  new List<Experiment>();
                AddConnectWebParams(urlParams, experiments);
                AddUmbrellaDesignExperimentParams();
                AddPlansPageExperimentGroupParams(urlParams, experiments);
                AddDownloadSourceUrlParams();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unable to add custom parameters for {Type}", urlParams.Type);
            }

            return this;
        }

        #endregion IExtendedUrlQueryBuilder Members

        #region Private methods

        private void AddConnectWebParams(
            UrlParams urlParams,
            IList<Experiment> experiments)
        {
            // IsConnectWebUrlType decides whether this URL type takes experiment parameters; every
            // other type gets none.
            if (!IsConnectWebUrlType(urlParams.Type))
            {
                return;
            }

            // Flattens every experiment's parameter pairs and URL-encodes each value. Pairs whose
            // encoded value is empty are still dropped by Add.
            experiments.SelectMany(e => e.GetConnectWebParameters())
                .ForEach(p => Add(p.Item1, WebUtility.UrlEncode(p.Item2)));
        }

        private void AddUmbrellaDesignExperimentParams()
        {
            if (_umbrellaExperiment.IsActive)
            {
                // This goes through the tuple overload, so an empty CtaColor adds nothing.
                Add(("cta_color", _umbrellaExperiment.CtaColor));
            }
        }

        private void AddPlansPageExperimentGroupParams(UrlParams urlParams, IList<Experiment> experiments)
        {
            if (!_plansPageExperimentGroupsInfoProvider.ShouldAddExperimentsGroupsInfo(urlParams.Type))
            {
                return;
            }

            // A pair is added only when the provider returns a value. allowEmptyValue true keeps
            // the key even if the encoded result is empty.
            _plansPageExperimentGroupsInfoProvider.BuildExperimentGroupsInfo(experiments)
                .MatchSome(result => Add(ExperimentGroupsParameterName, WebUtility.UrlEncode(result), true));
        }

        private void AddDownloadSourceUrlParams()
        {
            // Adds winstore=true only for Windows Store installs; otherwise nothing is added.
            if (_downloadSource.IsWindowsStore)
            {
                Add("winstore", "true");
            }
        }

        #endregion Private methods
    }
}
