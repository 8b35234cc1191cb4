/*
 * Holds a settings section and a key name as two settable properties.
 */
namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    public class SettingChangeArgs 
    {
        public SettingsSections Section { get; set; }

        public string Key { get; set; }
    }
}
