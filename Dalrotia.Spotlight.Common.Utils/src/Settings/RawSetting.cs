/*
 * Holds one setting as a plain name and string value pair.
 */
namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    public class RawSetting
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
