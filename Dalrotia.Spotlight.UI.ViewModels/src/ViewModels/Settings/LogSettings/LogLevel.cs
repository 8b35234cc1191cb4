/*
 * Wraps one antivirus log level as a combobox entry: the automation id is fixed at construction,
 * and the display text is looked up by translation key.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings.LogSettings
{
    public class LogLevel
    {
        private readonly ITranslationManager _translation;

        public LogLevel(AntivirusLogLevel logLevel, ITranslationManager translation)
        {
            this._translation = translation;

            Level = logLevel;
            AutomationId = $"AID_LogLevelComboboxItem_{logLevel}";
        }

        /// <summary>
        /// Translated on every read, so it follows the current language; the Disabled level reads
        /// key SettingsLogLevel_Disabled.
        /// </summary>
        public string Text => _translation.Translate($"SettingsLogLevel_{Level}");

        public string AutomationId { get; }

        public AntivirusLogLevel Level { get; }
    }
}
