/*
 * Base for classes that need the identity API base address for the configured backend environment.
 * Environment reads the Backend feature setting on every access, defaulting to PROD, and maps it
 * through a fixed table.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    internal abstract class UriFactory
    {
        private readonly IGlobalSettings _settings;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UriFactory>();
        private const string ProductionEnvironment = "PROD";
        /// <summary>
        /// Keys use the default case-sensitive comparer, so "acc" is not found.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _environmentMapping = new Dictionary<string, string>()
        {
            { ProductionEnvironment, "https://identity-api-prod.example/production" },
            { "ACC", "https://identity-api-staging.example/staging" },
            { "TEST", "https://identity-api-test.example/test" }
        };

        protected UriFactory(IGlobalSettings settings)
        {
            _settings = settings;
        }

        protected string Environment
        {
            get
            {
                var env = _settings.Read(SettingsSections.Features, "Backend", ProductionEnvironment);
                _logger.Debug("Using {Backend} backend", env);
                // An unknown name falls back to the production address: "ACC" gives the staging
                // address, while "DEV" gives the production one.
                return _environmentMapping.GetValueOrDefault(env, _environmentMapping[ProductionEnvironment]);
            }
        }
    }
}
