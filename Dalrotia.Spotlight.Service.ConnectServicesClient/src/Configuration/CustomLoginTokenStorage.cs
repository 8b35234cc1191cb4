/*
 * Reads and clears the custom login token kept under CustomLoginToken in the login settings
 * section, the same entry that LicenseVerifier.StartVerification writes.
 */
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration
{
    [ExportEx(typeof(ICustomLoginTokenStorage))]
    public class CustomLoginTokenStorage : ICustomLoginTokenStorage
    {
        private readonly IGlobalSettings _settings;
        
        public CustomLoginTokenStorage(IGlobalSettings settings)
        {
            _settings = settings;
        }

        public string Get()
        {
            return _settings.Read<string>(SettingsSections.LoginSection, "CustomLoginToken").ValueOrDefault();
        }

        public void Clear()
        {
            _settings.Delete(SettingsSections.LoginSection, "CustomLoginToken");
        }

        /// <summary>
        /// Reads the settings on each access. A null, empty or whitespace-only value counts as no
        /// token.
        /// </summary>
        public bool IsTokenAvailable => !string.IsNullOrWhiteSpace(Get());
    }
}
