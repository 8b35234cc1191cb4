/*
 * Wraps one string list held by the settings service under the WebProtection provider, addressed
 * by three setting names: one reads the whole list, one adds an item and one removes an item. The
 * static factories fix those names for allowed domains, denied domains and allowed application
 * paths. The facade listens to the client's SettingsChanged and re-raises its own event only when
 * a notification names one of its three settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    public class SettingsListFacade : ISettingsListFacade
    {
        private readonly ISettingsServiceClient _client;
        private readonly string _provider;
        private readonly string _getListSettingName;
        private readonly string _addItemSettingName;
        private readonly string _removeItemSettingName;

        public event EventHandler SettingsChanged;

        internal SettingsListFacade(ISettingsServiceClient client, string getListSettingName, string addItemSettingName, string removeItemSettingName)
        {
            _client = client;
            _client.SettingsChanged += OnSettingsChanged;

            _provider = "WebProtection";
            _getListSettingName = getListSettingName;
            _addItemSettingName = addItemSettingName;
            _removeItemSettingName = removeItemSettingName;
        }

        public static SettingsListFacade AllowedDomains(ISettingsServiceClient client)
        {
            return new SettingsListFacade(client, "GetAllowedDomains", "AddAllowedDomain", "RemoveAllowedDomain");
        }
        public static SettingsListFacade DeniedDomains(ISettingsServiceClient client)
        {
            return new SettingsListFacade(client, "GetDeniedDomains", "AddDeniedDomain", "RemoveDeniedDomain");
        }
        public static SettingsListFacade AllowedAppsFullPath(ISettingsServiceClient client)
        {
            return new SettingsListFacade(client, "GetAllowedAppFullPaths", "AddAllowedAppFullPaths", "RemoveAllowedAppFullPaths");
        }

        /// <summary>
        /// Returns the service response as is; the callers shown check Response and treat a null
        /// Value as an empty list.
        /// </summary>
        public GetSettingResponse<List<string>> Get()
        {
            return _client.GetSetting<List<string>>(new GetSettingArgs
            {
                SettingsProviderKey = _provider,
                Name = _getListSettingName
            });
        }

        /// <summary>
        /// Add and Remove each send the single item as the value of a SetNonTrackableSettingArgs
        /// write to the add or remove setting name.
        /// </summary>
        public DefaultResponse Add(string domain)
        {
            return _client.SetSetting(new SetNonTrackableSettingArgs<string>
            {
                Name = _addItemSettingName,
                SettingsProviderKey = _provider,
                Value = domain
            });
        }

        public DefaultResponse Remove(string domain)
        {
            return _client.SetSetting(new SetNonTrackableSettingArgs<string>
            {
                Name = _removeItemSettingName,
                SettingsProviderKey = _provider,
                Value = domain
            });
        }

        private void OnSettingsChanged(object sender, SettingsChangedArgs e)
        {
            // For example, a notification listing AddDeniedDomain raises the event on the
            // denied-domains facade but not on the allowed-domains or app-path facades.
            string[] affectedSettingNames = { _getListSettingName, _addItemSettingName, _removeItemSettingName };

            if (e.Names.Intersect(affectedSettingNames).Any())
            {
                SettingsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
