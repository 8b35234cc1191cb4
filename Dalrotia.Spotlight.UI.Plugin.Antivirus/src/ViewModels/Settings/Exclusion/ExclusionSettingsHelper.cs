/*
 * Reads and writes settings through the settings service client and reduces each response to a
 * value or a plain result. A failed read yields an empty list, and a write yields true only on
 * success. The excluded files and folders are one such list, read from the ScanExceptions provider
 * under the ExcludedPaths name.
 */
using System.Collections.Generic;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion
{
    internal class ExclusionSettingsHelper
    {
        private readonly ISettingsServiceClient _settingsClient;

        public ExclusionSettingsHelper(ISettingsServiceClient settingsClient)
        {
            this._settingsClient = Guard.NotNull(settingsClient, nameof(settingsClient));
        }
        public List<string> LoadExcludedFilesAndFolders()
        {
            return GetSettings<string>("ScanExceptions", "ExcludedPaths");
        }

        /// <summary>
        /// Callers get a new empty list whenever the response is not Success, so a failed read
        /// looks the same as an empty setting.
        /// </summary>
        public List<T> GetSettings<T>(string settingsProviderKey, string settingName)
        {            
                var response = _settingsClient.GetSetting<List<T>>(
                    new GetSettingArgs
                    {
                        SettingsProviderKey = settingsProviderKey,
                        Name = settingName
                    });

                if (response.Response != EResponse.Success)
                {
                    return new List<T>();
                }

                return response.Value;
        }

        /// <summary>
        /// Returns true only when the service answers Success; any other response value yields
        /// false.
        /// </summary>
        public bool SetSetting<T>(string settingsProviderKey, string settingName, T item)
        {
            return _settingsClient.SetSetting(
                       new SetNonTrackableSettingArgs<T>
                       {
                           SettingsProviderKey = settingsProviderKey,
                           Name = settingName,
                           Value = item
                       }).Response == EResponse.Success;
        }
    }
}
