using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    /// <summary>
    /// Reads settings through the service's registry service, for processes that may not read the
    /// machine-wide key themselves.
    /// </summary>
    public class RegistryServiceBasedStorage : IReadOnlyKeyValueStorage
    {
        private readonly IRegistryServiceBase _registryService;
        private readonly string _rootKey;

        public RegistryServiceBasedStorage(IRegistryServiceBase registryService, string rootKey)
        {
            _registryService = registryService;
            _rootKey = rootKey;
        }

        public T Read<T>(SettingsSections section, string name, T defaultValue)
        {
            var response = _registryService.GetValue(new RegistryValueArgs { Key = GetKey(section), ValueName = name });
            if (response == null || !response.IsSuccess() || !response.ContainsValue)
            {
                return defaultValue;
            }

            return SettingsSerializer.TryDeserialize(DirectAccessRegistryStorage.ToText(response.Data), defaultValue);
        }

        public IEnumerable<RawSetting> ReadAll(SettingsSections section)
        {
            var response = _registryService.GetValues(new RegistryKeyArgs { Key = GetKey(section) });
            if (response == null || !response.IsSuccess() || response.Values == null)
            {
                return Enumerable.Empty<RawSetting>();
            }

            return response.Values
                           .Select(value => new RawSetting { Name = value.Name, Value = DirectAccessRegistryStorage.ToText(value.Data) })
                           .ToList();
        }

        private string GetKey(SettingsSections section)
        {
            return section == SettingsSections.None ? _rootKey : Path.Combine(_rootKey, section.ToString());
        }
    }
}
