/*
 * Converts setting values between objects and strings. Types whose TypeConverter reads strings go
 * through that converter, and everything else goes through JSON, parsed into a token and converted
 * to the requested type. TryDeserialize wraps Deserialize for callers such as InitializeFrom that
 * want a fallback value instead of an exception. Both converter directions use the current
 * culture.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    public static class SettingsSerializer
    {
        public static T Deserialize<T>(string value)
        {
            return (T)Deserialize(typeof(T), value);
        }

        /// <summary>
        /// A null string gives the type's default, 0 for int and null for classes. Otherwise the
        /// converter is used when it can read a string: "42" for int gives 42, and an enum member
        /// name gives that member. Types whose converter can't read strings, such as lists, are
        /// parsed as JSON and converted with ToObject. Converter errors and invalid JSON throw.
        /// </summary>
        public static object Deserialize(Type type, string value)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            var converter = TypeDescriptor.GetConverter(type);

            return converter.CanConvertFrom(value.GetType())
                ? converter.ConvertFrom(value)
                : GetJson(value).ToObject(type);
        }

        /// <summary>
        /// Simple values (numbers, enums, strings, dates) are written through their TypeConverter,
        /// the form Deserialize reads back; anything else is written as JSON. Null stays null.
        /// </summary>
        public static string Serialize<T>(T value)
        {
            if (value == null)
            {
                return null;
            }

            var type = value.GetType();
            return IsSimple(type)
                ? TypeDescriptor.GetConverter(type).ConvertToString(value)
                : GetSerializedJson(value);
        }

        public static T TryDeserialize<T>(string value, T defaultValue)
        {
            return (T)TryDeserialize(typeof(T), value, defaultValue);
        }
        /// <summary>
        /// A null string returns defaultValue rather than the type default that Deserialize would
        /// give. Any exception during conversion also returns defaultValue, so malformed stored
        /// text never reaches the caller.
        /// </summary>
        public static object TryDeserialize(Type type, string value, object defaultValue)
        {
            try
            {
                return value != null
                           ? Deserialize(type, value)
                           : defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// DateParseHandling.None keeps date-like JSON strings as plain strings, so ToObject
        /// converts them to the target type itself; a string target gets the text unchanged.
        /// </summary>
        private static JToken GetJson(string value)
        {
            using (JsonReader reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        private static string GetSerializedJson<T>(T value)
        {
            return JToken.FromObject(value).ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Nullable&lt;T&gt; is judged by T, so int? counts as simple. This list decides only how
        /// Serialize writes a value; Deserialize picks its path by converter instead.
        /// </summary>
        private static bool IsSimple(Type type)
        {
            var info = type.GetTypeInfo();
            if (info.IsGenericType && info.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return IsSimple(info.GetGenericArguments()[0]);
            }

            // strings and nullables are simple
            return info.IsPrimitive || info.IsEnum || type.Equals(typeof(string)) ||
                   type.Equals(typeof(DateTime)) || type.Equals(typeof(DateTimeOffset)) ||
                   type.Equals(typeof(TimeSpan)) || type.Equals(typeof(decimal));
        }
    }
}
