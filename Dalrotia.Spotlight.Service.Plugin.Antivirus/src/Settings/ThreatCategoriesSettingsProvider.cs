/*
 * Exposes the EPP threat categories under the key "ThreatCategories" as one text value. It
 * converts between that text and the list of ThreatCategory objects that the EP SDK configurator
 * API uses. In the text, each category name is prefixed with "+" when active and "-" when
 * inactive. GetSetting builds the text from the API list, and SetSetting parses it back and sends
 * the whole list in one call.
 */
using System;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Settings
{
    [ExportEx("ThreatCategories", typeof(ISettingsProvider))]
    partial class ThreatCategoriesSettingsProvider: ISettingsProvider
    {
        public string Key => "ThreatCategories";
        /// <summary>
        /// Lazy defers creating the API until the first get or set reads Value.
        /// </summary>
        private readonly Lazy<IEpSdkConfiguratorApi> _epSdkConfiguratorApi;
        public ThreatCategoriesSettingsProvider(Lazy<IEpSdkConfiguratorApi> epSdkConfiguratorApi)
        {
            _epSdkConfiguratorApi = epSdkConfiguratorApi;
        }

        /// <summary>
        /// The name is ignored, so every call returns all categories joined by commas. For example,
        /// an active A and an inactive B give "+A,-B". On an API error the empty string is
        /// returned.
        /// </summary>
        public T GetSetting<T>(string name)
        {
            string retValue = String.Empty;
            _epSdkConfiguratorApi.Value.GetThreatCategories().Match(
                categories => {
                    foreach (var category in categories)
                    {
                        // Adds a comma only when text already exists, so there is no leading or
                        // trailing separator.
                        if (!String.IsNullOrEmpty(retValue))
                        {
                            retValue += ",";
                        }
                        retValue += (category.Active ? "+" : "-") + category.Category;
                    }
                    _logger.Information("Current EPP threat categories: {RetValue}", retValue);
                },
                error =>
                {
                    error.Log(_logger, "Failed to get threat categories from EPP.");
                });

            return (T)(object)retValue;
        }

        public bool SetSetting<T>(string name, T value)
        {
            // TrimStart removes every leading sign, and only the first character decides the
            // active flag. So "+A" gives A active, "-B" gives B inactive, and "+-C" gives C
            // active.
            ThreatCategory CategoryFromString(string s)
            {
                return new ThreatCategory(s.TrimStart('+', '-'), s[0] == '+');
            }

            var threatCtaegories = value.ToString().Split(',', '\u0001')
                .Select(s => CategoryFromString(s)).ToList();

            var result = _epSdkConfiguratorApi.Value.SetThreatCategories(threatCtaegories);
            return result.Match(
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to set threat categories");
                    return false;
                });
        }

        public event EventHandler<string[]> SettingsChanged;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ThreatCategoriesSettingsProvider>();
    }
}
