/*
 * Exposes UI language and color scheme as a settings provider registered under "General", reading
 * them from the settings of the user in the active session.
 */
namespace Dalrotia.Spotlight.Service.Core.Settings
{
    using Dalrotia.Spotlight.Common.Interface.Settings;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using Dalrotia.Spotlight.Service.Core.Interface.Settings;
    using DryIocAttributes;

    [ExportEx("General", typeof(ISettingsProvider))]
    public class GeneralSettingsProvider : SettingsProviderBase
    {
        private static readonly SettingsMap SettingsMap = new SettingsMap
        {
            {"UiLanguage", new SettingInfo {DefaultValue = "en-US", IsUacRequired = false}},
            {"ColorScheme", new SettingInfo {DefaultValue = "Dark", IsUacRequired = false}},
        };

        /// <summary>
        /// Passes the factory's lookup method itself, not its result, so the active user is not
        /// fixed when the provider is built.
        /// </summary>
        public GeneralSettingsProvider(ISettingsFactory settingsFactory)
            : base(settingsFactory.GetCurrentActiveUser, SettingsMap, SettingsSections.UserInterface)
        {
        }

        public override string Key => "General";
    }
}
