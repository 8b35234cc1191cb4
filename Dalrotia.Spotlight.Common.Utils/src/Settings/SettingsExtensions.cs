/*
 * Overlays stored raw setting strings onto a copied list of settings, matched by name and
 * deserialized into the type of each setting's default value.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Settings;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    public static class SettingsExtensions
    {
        public static List<Setting> InitializeFrom(this IEnumerable<Setting> settings,IEnumerable<RawSetting> rawSettings)
        {
            var list = settings.ToList();
            foreach (var registrySetting in rawSettings)
            {
                var spotSetting = list.FirstOrDefault(item => item.Name == registrySetting.Name);
                if (spotSetting != null)
                {
                    // DefaultValue's runtime type picks the target type, so it must not be null.
                    // Unmatched raw names are ignored, and a raw value that fails to parse sets
                    // Value back to DefaultValue.
                    spotSetting.Value = SettingsSerializer.TryDeserialize(spotSetting.DefaultValue.GetType(), registrySetting.Value, spotSetting.DefaultValue);
                }
            }

            return list;
        }
    }
}
