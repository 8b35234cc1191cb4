/*
 * Issues the cross-list domain operations of the WebProtection provider: clearing all domains and
 * moving a domain to the allowed or denied list, each as a single non-trackable setting write. It
 * listens to the client's SettingsChanged and raises its own event only when a notification names
 * one of these three operations.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    public class WebProtectionElevatedSettingsDomainLists : IWebProtectionElevatedSettingsDomainLists
    {
        private readonly ISettingsServiceClient _client;
        private readonly string _provider;

        public event EventHandler SettingsChanged;

        internal WebProtectionElevatedSettingsDomainLists(ISettingsServiceClient client)
        {
            _client = client;
            _client.SettingsChanged += OnSettingsChanged;

            _provider = "WebProtection";
        }

        public DefaultResponse RemoveAllDomains()
        {
            // Sends the fixed value "all" under the RemoveAllDomains setting; DomainsListViewModel
            // clears its local list only when this returns success.
            return _client.SetSetting(new SetNonTrackableSettingArgs<string>
            {
                Name = "RemoveAllDomains",
                SettingsProviderKey = _provider,
                Value = "all"
            });
        }

        public DefaultResponse ModifyAllowedDomain(string domain)
        {
            // DomainsListViewModel calls this for a domain it is moving to Trusted, and calls
            // ModifyDeniedDomain for one moving to Blocked.
            return _client.SetSetting(new SetNonTrackableSettingArgs<string>
            {
                Name = "ModifyAllowedDomain",
                SettingsProviderKey = _provider,
                Value = domain
            });
        }

        public DefaultResponse ModifyDeniedDomain(string domain)
        {
            return _client.SetSetting(new SetNonTrackableSettingArgs<string>
            {
                Name = "ModifyDeniedDomain",
                SettingsProviderKey = _provider,
                Value = domain
            });
        }

        private void OnSettingsChanged(object sender, SettingsChangedArgs e)
        {
            string[] affectedSettingNames =
            {
                "RemoveAllDomains", "ModifyAllowedDomain", "ModifyDeniedDomain"
            };

            if (e.Names.Intersect(affectedSettingNames).Any())
            {
                SettingsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
