/*
 * Holds fixed product identity and configuration values: names, an executable prefix, service
 * connection names, update and telemetry endpoints, a registry location, window size, menu style
 * and a list of additional assembly file names. It is exported as the IProduct implementation.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using DryIocAttributes;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    [ExportEx(typeof(IProduct))]
    public class Product : IProduct
    {
        public string CompanyName => "Dalrotia";
        public string ProductName => "Security";

        public string ExecutablePrefix => "Dalrotia.Spotlight.";
        public string ServiceConnectionPipeName => "SpotlightHostConnectionService";
        public string ServiceAcpHostName => "spotlight";

        public Uri UpdateBridgeUrl => new Uri("https://dispatch.vendor-update.example/");
        /// <summary>
        /// The doubled backslashes are C# escapes, so the resulting key path contains single
        /// backslashes.
        /// </summary>
        public string CommonRegistryKey => "HKEY_LOCAL_MACHINE\\Software\\Classes\\{80b8c23c-16e0-4cd8-bbc3-cecec9a78b79}";
        /// <summary>
        /// Production and development values are kept separately for both the token and the
        /// error-reporting DSN.
        /// </summary>
        public string MixpanelTokenProd => "MIXPANEL_TOKEN_PROD";
        public string MixpanelTokenDev => "MIXPANEL_TOKEN_DEV";

        public string SentryDsnProd => "https://SENTRY_KEY_PROD@sentry.vendor.example/8";
        public string SentryDsnDev => "https://SENTRY_KEY_DEV@sentry.vendor.example/9";

        /// <summary>
        /// The main window is 960 by 640, a 3:2 ratio.
        /// </summary>
        public int MainWindowWidth => 960;
        public int MainWindowHeight => 640;

        public MainMenuStyle MainMenuStyle => MainMenuStyle.LeftButtons;

        /// <summary>
        /// The auto-property initializer creates this array once per instance, unlike the
        /// expression-bodied members, which recompute their value on each read.
        /// </summary>
        public IEnumerable<string> CustomAssemblies { get; } = new[]
        {
            "Service.ConnectServicesClient.dll",
            "Service.Plugin.Antivirus.Legacy.dll"
        };
    }
}
