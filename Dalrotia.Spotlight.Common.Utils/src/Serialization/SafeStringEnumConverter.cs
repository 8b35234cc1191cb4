/*
 * Writes enums as strings like its base. When reading fails for any reason, such as an unknown
 * name, it returns the constructor's fallback instead of throwing.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrotia.Spotlight.Common.Utils.Serialization
{
    public class SafeStringEnumConverter : StringEnumConverter
    {
        private readonly object _defaultValue;

        public SafeStringEnumConverter(object defaultValue)
        {
            _defaultValue = defaultValue;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch
            {
                // The fallback is returned unchanged, so it must be a value of the enum being
                // read.
                return _defaultValue;
            }
        }
    }
}
