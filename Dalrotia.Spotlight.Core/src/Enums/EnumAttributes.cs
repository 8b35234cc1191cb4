using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Core.Enums
{
    /// <summary>
    /// The attributes that an enum member carries.
    /// </summary>
    public static class EnumAttributes
    {
        /// <summary>
        /// Empty for a value that is no single member.
        /// </summary>
        public static IReadOnlyList<Attribute> GetAttributes(this Enum value)
        {
            var member = value.GetType().GetField(value.ToString());
            return member?.GetCustomAttributes(false).Cast<Attribute>().ToArray() ?? new Attribute[0];
        }

        /// <summary>
        /// The first attribute of type T, or null when there is none.
        /// </summary>
        public static T Find<T>(this IEnumerable<Attribute> attributes) where T : Attribute
        {
            return attributes.OfType<T>().FirstOrDefault();
        }
    }
}
