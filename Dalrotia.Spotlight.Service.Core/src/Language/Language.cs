/*
 * Determines the product's UI culture from registry values named UiLanguage. It looks up the
 * active session, resolves that session's Windows identity and reads the language under the user's
 * product key; when any of these yields nothing it falls back to the machine-wide key. The
 * machine-wide value is checked against the translation manager's supported languages, and when
 * the two differ the supported tag is written back to that key.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using DryIocAttributes;
using Serilog;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.Service.Core.Language
{
    [ExportEx(typeof(ILanguage))]
    public class Language : ILanguage
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<Language>();
        private readonly IImpersonate _impersonate;
        private readonly ITranslationManager _translationManager;
        private readonly IRegistry _registry;

        public Language(IImpersonate impersonate, ITranslationManager translationManager, IRegistry registry)
        {
            _impersonate = impersonate;
            _translationManager = translationManager;
            _registry = registry;
        }

        /// <summary>
        /// The language stored for the user of the active session; without an active user, or
        /// without a language stored for that user, the machine-wide one.
        /// </summary>
        public CultureInfo GetProductCulture()
        {
            // Select on Maybe chains the lookups; ValueOr receives the machine-wide lookup as a
            // delegate rather than an already computed culture.
            return _impersonate.GetActiveSessionId()
                .Select(sessionId => _impersonate.GetIdentityFromSession(sessionId))
                .Select(GetUiCultureFromActiveUser)
                .ValueOr(GetUiCultureFromSystemConfigurationOrDefault);
        }

        private Maybe<CultureInfo> GetUiCultureFromActiveUser(WindowsIdentity userIdentity)
        {
            // The user's SID string selects the per-user product key, and the UserInterface
            // section name is appended as a subkey path.
            var regKey = Path.Combine(ProductDefinitions.UserRegKeyForUser(userIdentity.User?.ToString()), SettingsSections.UserInterface.ToString());
            var language = GetCultureFromRegistry(regKey);

            // An unset value and a culture without a tag both count as no user language, which
            // sends the caller to the machine-wide fallback.
            if (language?.IetfLanguageTag == null)
            {
                return Maybe<CultureInfo>.None;
            }

            _logger.Verbose("User language: {Language}", language.IetfLanguageTag);

            return language;
        }

        private CultureInfo GetUiCultureFromSystemConfigurationOrDefault()
        {
            var regKey = Path.Combine(ProductDefinitions.RegKey, SettingsSections.UserInterface.ToString());
            var configuredCulture = GetCultureFromRegistry(regKey);

            // Unlike the user value, the machine value reaches validation even when it is null.
            var systemConfiguredCulture = ValidateOrUpdateCulture(configuredCulture, regKey);

            _logger.Verbose("System language: {Language}", systemConfiguredCulture.IetfLanguageTag);

            return systemConfiguredCulture;
        }

        private CultureInfo GetCultureFromRegistry(string regKey)
        {
            var storedLanguage = _registry.GetStringValue(regKey, "UiLanguage");
            if (string.IsNullOrEmpty(storedLanguage))
            {
                return null;
            }

            // Throws CultureNotFoundException for a stored name that .NET does not recognise.
            return new CultureInfo(storedLanguage);
        }

        private CultureInfo ValidateOrUpdateCulture(CultureInfo culture, string regKey)
        {
            var supportedLanguage = _translationManager.GetSupportedLanguage(culture);
            // Compares IETF tags: with "en-US" stored and "en-US" supported nothing is written;
            // with nothing stored the culture is null, so any supported language differs and gets
            // written.
            if (supportedLanguage.IetfLanguageTag != culture?.IetfLanguageTag)
            {
                _registry.SetValue(regKey, "UiLanguage", supportedLanguage.IetfLanguageTag, Microsoft.Win32.RegistryValueKind.String);
            }

            return supportedLanguage;
        }
    }
}
