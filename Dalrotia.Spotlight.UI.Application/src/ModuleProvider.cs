/*
 * Provides the plugin modules given to the Prism base layer through IModuleProvider, as a fixed
 * set of thirteen strings, each naming a module class together with the assembly that holds it.
 * ModuleProvider holds no other state. The set is built once per instance by the property
 * initializer, and the getter always returns that same instance.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.UI.Application.Base.Prism;

namespace Dalrotia.Spotlight.UI.Application
{
    internal sealed class ModuleProvider : IModuleProvider
    {
        /// <summary>
        /// Each string is an assembly-qualified type name: text before the comma is the full class
        /// name, text after it is the assembly. For example, the first entry names class
        /// Dalrotia.Spotlight.UI.Plugin.Ncp.NcpModule in assembly UI.Plugin.Ncp. Renaming a module
        /// class, its namespace or its assembly needs a matching edit here, since nothing checks
        /// these strings at compile time.
        /// </summary>
        public IReadOnlyCollection<string> Modules { get; } = new List<string>
                                                              {
                                                                  "Dalrotia.Spotlight.UI.Plugin.Ncp.NcpModule, UI.Plugin.Ncp",
                                                                  "Dalrotia.Spotlight.UI.Plugin.Antivirus.AvModule, UI.Plugin.Antivirus",
                                                                  "Dalrotia.Spotlight.UI.Plugin.BrowserSafety.BrowserSafetyModule, UI.Plugin.BrowserSafety",
                                                                  "Dalrotia.Spotlight.UI.Plugin.Firewall.FirewallModule, UI.Plugin.Firewall",
                                                                  "Dalrotia.Spotlight.UI.Plugin.GameBooster.GameBoosterModule, UI.Plugin.GameBooster",
                                                                  "Dalrotia.Spotlight.UI.Plugin.PasswordManager.PasswordManagerModule, UI.Plugin.PasswordManager",
                                                                  "Dalrotia.Spotlight.UI.Plugin.PrivacyPal.PrivacyPalModule, UI.Plugin.PrivacyPal",
                                                                  "Dalrotia.Spotlight.UI.Plugin.SecureBrowser.SecureBrowserModule, UI.Plugin.SecureBrowser",
                                                                  "Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdaterModule, UI.Plugin.SoftwareUpdater",
                                                                  "Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.SystemSpeedupModule, UI.Plugin.SystemSpeedup",
                                                                  "Dalrotia.Spotlight.UI.Plugin.Vpn.VpnModule, UI.Plugin.Vpn",
                                                                  "Dalrotia.Spotlight.UI.Plugin.Dashboard.DashboardModule, UI.Plugin.Dashboard",
                                                                  "Dalrotia.Spotlight.UI.Plugin.Inbox.InboxModule, UI.Plugin.Inbox"
                                                              };
    }
}
