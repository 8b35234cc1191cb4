/*
 * Exposes three firewall switches as properties backed by the global settings store under the
 * FIREWALL section; nothing is cached, so each get and set goes straight to the store.
 */
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Firewall
{
    [ExportEx(typeof(IFirewallSettingsStorage))]
    internal class FirewallSettingsStorage : IFirewallSettingsStorage
    {
        private const string AutoAllowTrustedAppsSetting = "AutoAllowTrustedApps";
        private const string AutoBlockIntrudersSetting = "AutoBlockIntruders";
        /// <summary>
        /// nameof makes this key the text "IsFirewallEnabled", so renaming the property would also
        /// change the stored key and leave earlier values unread.
        /// </summary>
        private const string IsFirewallEnabledSetting = nameof(IsFirewallEnabled);

        private readonly IGlobalSettings _settings;

        public FirewallSettingsStorage(IGlobalSettings settings)
        {
            _settings = settings;
        }

        public bool IsAutoAllowTrustedApps
        {
            // true is passed as the default, so all three switches read as on until a value has
            // been written.
            get => _settings.Read(SettingsSections.FIREWALL, AutoAllowTrustedAppsSetting, true);
            set => _settings.Write(SettingsSections.FIREWALL, AutoAllowTrustedAppsSetting, value);
        }

        public bool IsAutoBlockIntruders
        {
            get => _settings.Read(SettingsSections.FIREWALL, AutoBlockIntrudersSetting, true);
            set => _settings.Write(SettingsSections.FIREWALL, AutoBlockIntrudersSetting, value);
        }

        public bool IsFirewallEnabled
        {
            get => _settings.Read(SettingsSections.FIREWALL, IsFirewallEnabledSetting, true);
            set => _settings.Write(SettingsSections.FIREWALL, IsFirewallEnabledSetting, value);
        }
    }
}
