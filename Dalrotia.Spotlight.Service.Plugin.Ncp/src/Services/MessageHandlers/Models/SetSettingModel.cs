/*
 * Setting model that, when applied, writes one string value under a key in the given section of
 * the global settings. The factory builds it for settings whose value is not null.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal sealed class SetSettingModel : ISettingModel
    {
        private readonly SettingsSections _section;
        private readonly IGlobalSettings _settings;
        private readonly string _key;
        private readonly string _value;

        public SetSettingModel(SettingsSections section, IGlobalSettings settings, string key, string value)
        {
            _section = section;
            _settings = settings.NotNull();
            _key = key.NotNullOrWhitespace();
            _value = value.NotNull();
        }

        public void Apply()
        {
            // When built by the factory the section is always Experiment, since other sections are
            // rejected there.
            _settings.Write(_section, _key, _value);
        }
    }
}
