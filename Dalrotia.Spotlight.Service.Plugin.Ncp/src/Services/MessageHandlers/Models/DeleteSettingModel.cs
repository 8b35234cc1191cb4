/*
 * Setting model that, when applied, deletes one key from the given section of the global settings.
 * ExperimentModelFactory picks it over SetSettingModel when a setting arrives with a null value.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal sealed class DeleteSettingModel : ISettingModel
    {
        private readonly SettingsSections _section;
        private readonly IGlobalSettings _settings;
        private readonly string _key;

        public DeleteSettingModel(SettingsSections section, IGlobalSettings settings, string key)
        {
            _section = section;
            _settings = settings.NotNull();
            _key = key.NotNullOrWhitespace();
        }

        public void Apply()
        {
            _settings.Delete(_section, _key);
        }
    }
}
