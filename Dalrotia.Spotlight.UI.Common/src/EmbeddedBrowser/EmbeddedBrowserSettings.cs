using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    /// <summary>
    /// The developer switches of the embedded browser in the user's Debug settings: developer
    /// tools and the remote debugging port (Chromium's usual 9222 unless set).
    /// </summary>
    [ExportEx(typeof(IEmbeddedBrowserSettings))]
    internal sealed class EmbeddedBrowserSettings : IEmbeddedBrowserSettings
    {
        private readonly ICurrentUserSettings _settings;

        public EmbeddedBrowserSettings(ICurrentUserSettings settings)
        {
            _settings = settings;
        }

        public bool IsDebugMode => _settings.Read(SettingsSections.Debug, "EmbeddedBrowserDebugMode", false);

        public int DebuggingPort => _settings.Read(SettingsSections.Debug, "EmbeddedBrowserDebuggingPort", 9222);
    }
}
