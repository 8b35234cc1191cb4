/*
 * Writes per-user Internet Explorer registry settings through the injected IRegistry for the
 * browser control hosted by this process. Feature flags are DWORD values under FeatureControl,
 * named after the AppDomain friendly name. EnableTls12Support sets one bit in SecureProtocols and
 * skips the write when that bit is already set.
 */
using System;
using System.Diagnostics;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Win32;
using Registry = Dalrotia.Spotlight.Common.Utils.Settings.Registry;

namespace Dalrotia.Spotlight.UI.Application.Base
{
    public sealed class WebBrowserComponentConfigurator
    {
        private readonly IRegistry _registry;

        private static readonly Serilog.ILogger Logger = LoggerFactory.GetLogger(typeof(WebBrowserComponentConfigurator));

        public WebBrowserComponentConfigurator(IRegistry registry)
        {
            _registry = registry;
        }

        public void EnableHighDpiSupport()
        {
            const string featureFyiAllowScalingForPageDPI = "FEATURE_96DPI_PIXEL";

            SetBrowserFeatureFlag(featureFyiAllowScalingForPageDPI, 1);
        }

        public void UseLatestInternetExplorerEngine()
        {
            const string feature = "FEATURE_BROWSER_EMULATION";

            const int ieEdge = 11001;

            SetBrowserFeatureFlag(feature, ieEdge);
        }

        public void EnableTls12Support()
        {
            const string tlsRegistryFeatureFilePath = "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";
            const string tlsRegistryFeatureKey = "SecureProtocols";

            // A missing value or one that is not an int is treated as 0.
            var oldValue = (_registry.GetValue(tlsRegistryFeatureFilePath, tlsRegistryFeatureKey, 0, false) as int?) ?? 0;
            // See https://technet.microsoft.com/en-us/library/security/ms13-038.aspx
            var newValue = oldValue | (1 << 11);

            // Returning early avoids rewriting the key when the bit is already present.
            if (oldValue == newValue)
                return;

            Logger.Debug("Setting Internet Explorer TLS 1.2 support '{OldValue}' to '{NewValue}'", oldValue, newValue);
            _registry.SetValue(tlsRegistryFeatureFilePath, tlsRegistryFeatureKey, newValue, RegistryValueKind.DWord, false);
        }

        private void SetBrowserFeatureFlag(string feature, int value)
        {
            // For the default domain this is the executable file name, such as "App.exe", which is
            // how FeatureControl values match a process.
            var appName = AppDomain.CurrentDomain.FriendlyName;
            Logger.Debug("Setting Internet Explorer feature '{Feature}' to '{Value}'", feature, value);

            // https://blogs.msdn.microsoft.com/deeks/2011/10/26/fixing-ie9-webbrowser-control/
            _registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\" + feature, appName, value, RegistryValueKind.DWord, false);
        }
    }
}
