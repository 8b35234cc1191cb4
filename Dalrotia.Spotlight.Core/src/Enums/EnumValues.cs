using System;
using System.ComponentModel;
using System.Linq;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Core.Enums
{
    /// <summary>
    /// Typed helpers over an enum's members. Parsing takes member names only, matched exactly
    /// (case included); numbers and unknown names do not parse.
    /// </summary>
    public static class EnumValues
    {
        public static T[] GetAll<T>() where T : struct, Enum
        {
            return (T[])Enum.GetValues(typeof(T));
        }

        public static bool Contains<T>(string name) where T : struct, Enum
        {
            return TryParse<T>(name, out _);
        }

        public static bool TryParse<T>(string name, out T value) where T : struct, Enum
        {
            if (name != null && Enum.GetNames(typeof(T)).Contains(name, StringComparer.Ordinal))
            {
                value = (T)Enum.Parse(typeof(T), name);
                return true;
            }

            value = default;
            return false;
        }

        public static Maybe<T> TryParse<T>(string name) where T : struct, Enum
        {
            return TryParse<T>(name, out T value) ? value : Maybe<T>.None;
        }

        /// <summary>
        /// Throws ArgumentException for a name that is not a member of T.
        /// </summary>
        public static T Parse<T>(string name) where T : struct, Enum
        {
            if (!TryParse<T>(name, out T value))
            {
                throw new ArgumentException($"'{name}' is not a member of {typeof(T).Name}.", nameof(name));
            }

            return value;
        }

        /// <summary>
        /// The text of the member's Description attribute, or the member's name without one.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return GetDescription(value, value.ToString());
        }

        /// <summary>
        /// The text of the member's Description attribute, or defaultDescription when the value is
        /// no single member or the member has none.
        /// </summary>
        public static string GetDescription(this Enum value, string defaultDescription)
        {
            var member = value.GetType().GetField(value.ToString());
            var attribute = member?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                .Cast<DescriptionAttribute>()
                .FirstOrDefault();
            return attribute?.Description ?? defaultDescription;
        }
    }
}
