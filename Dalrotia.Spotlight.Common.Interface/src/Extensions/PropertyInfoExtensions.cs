using System.Reflection;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Extensions
{
    public static class PropertyInfoExtensions
    {
        /// <summary>
        /// The property's [DataMember] attribute, or null when it has none.
        /// </summary>
        public static DataMemberAttribute GetDataMember(this PropertyInfo property)
            => property.GetCustomAttribute<DataMemberAttribute>();
    }
}
