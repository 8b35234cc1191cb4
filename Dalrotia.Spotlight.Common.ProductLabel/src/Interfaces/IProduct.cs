/*
 * Groups per-product branding and configuration values: company and product names, executable
 * prefix, service pipe and host names, Mixpanel tokens and Sentry DSNs for production and
 * development, an update URL, a registry key, extra assemblies, main window size and menu style.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public interface IProduct
    {
        string CompanyName { get; }
        string ProductName { get; }
        string ExecutablePrefix { get; }
        string ServiceConnectionPipeName { get; }
        string ServiceAcpHostName { get; }
        string MixpanelTokenProd { get; }
        string MixpanelTokenDev { get; }
        string SentryDsnDev { get; }
        string SentryDsnProd { get; }
        Uri UpdateBridgeUrl { get; }
        string CommonRegistryKey { get; }
        IEnumerable<string> CustomAssemblies { get; }
        int MainWindowWidth { get; }
        int MainWindowHeight { get; }

        MainMenuStyle MainMenuStyle { get; }
    }
}
