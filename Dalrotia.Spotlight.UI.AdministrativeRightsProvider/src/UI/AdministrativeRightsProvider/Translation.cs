/*
 * Chooses the UI language and serves localized strings from the assembly's embedded resources. The
 * constructor reads the UiLanguage registry value, first from the per-user key and then from the
 * machine key, falling back to en-US. It maps that culture onto the supported list and sets it as
 * the calling thread's CurrentUICulture. Get relies on that thread culture, so lookups from other
 * threads use their own culture.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.UI.AdministrativeRightsProvider
{
    internal sealed class Translation
    {
        private const string UserSettingRegistryKey = @"HKEY_CURRENT_USER\SOFTWARE\Dalrotia\Security\UserInterface";
        private const string DeviceSettingRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Dalrotia\Security\UserInterface";

        private ResourceManager _resourceManager;
        private readonly CultureInfo _defaultCultureInfo = new CultureInfo("en-US");

        public Translation()
        {
            // ReadUiLanguageSetting returns null for a missing, empty or invalid value, so the ??
            // chain moves on to the next source.
            var configuredCultureInfo = ReadUiLanguageSetting(UserSettingRegistryKey) ?? ReadUiLanguageSetting(DeviceSettingRegistryKey) ?? _defaultCultureInfo;
            Thread.CurrentThread.CurrentUICulture = GetSupportedLanguage(configuredCultureInfo);
            _resourceManager = new ResourceManager(
                "Dalrotia.Spotlight.UI.AdministrativeRightsProvider.Resources.Text.Localization",
                Assembly.GetExecutingAssembly());
        }

        public string Get(string key)
        {
            // Returns an empty string for a null or empty key and for a key with no resource, so
            // callers never get null.
            return string.IsNullOrEmpty(key) ? string.Empty : _resourceManager.GetString(key) ?? string.Empty;
        }

        public CultureInfo ReadUiLanguageSetting(string registryKey)
        {
            try
            {
                // Registry.GetValue returns null when the key does not exist and the given default
                // when the value is absent.
                string language = Registry.GetValue(registryKey, "UiLanguage", string.Empty)?.ToString();
                if (!string.IsNullOrEmpty(language))
                {
                    // An unknown culture name throws here; the catch below turns that into null.
                    return new CultureInfo(language);
                }
            }
            catch (Exception)
            {
                // ignore and return default
            }

            return null;
        }

        private CultureInfo GetSupportedLanguage(CultureInfo culture)
        {
            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentUICulture;
            }

            var languages = GetAvailableLanguages();

            // Tries an exact match first, then the first entry with the same two-letter language.
            // "pt-PT" gives pt-BR, and "zh-HK" gives zh-TW because zh-TW is listed before zh-CN.
            return languages.FirstOrDefault(l => l.Equals(culture))
                   ?? languages.FirstOrDefault(l => l.TwoLetterISOLanguageName
                       .Equals(culture.TwoLetterISOLanguageName, StringComparison.InvariantCultureIgnoreCase))
                   ?? _defaultCultureInfo;
        }

        private List<CultureInfo> GetAvailableLanguages()
        {
            // Order matters: the two-letter fallback in GetSupportedLanguage takes the first entry
            // that matches.
            return new List<CultureInfo>
            {
                new CultureInfo("de-DE"),
                new CultureInfo("en-US"),
                new CultureInfo("es-ES"),
                new CultureInfo("fr-FR"),
                new CultureInfo("it-IT"),
                new CultureInfo("pt-BR"),
                new CultureInfo("ru-RU"),
                new CultureInfo("zh-TW"),
                new CultureInfo("ja-JP"),
                new CultureInfo("tr-TR"),
                new CultureInfo("nl-NL"),
                new CultureInfo("zh-CN"),
            };
        }
    }
}
