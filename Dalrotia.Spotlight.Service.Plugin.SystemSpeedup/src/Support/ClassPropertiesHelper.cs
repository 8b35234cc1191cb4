using System.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public static class ClassPropertiesHelper
    {
        /// <summary>
        /// Copies every public property value of source into the property of the same name and
        /// type of target, for example a stored item into the item derived from it.
        /// </summary>
        public static void Copy(object source, object target)
        {
            var targetProperties = target.GetType().GetProperties().Where(p => p.CanWrite).ToDictionary(p => p.Name);
            foreach (var property in source.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                if (targetProperties.TryGetValue(property.Name, out var targetProperty) &&
                    targetProperty.PropertyType.IsAssignableFrom(property.PropertyType))
                {
                    targetProperty.SetValue(target, property.GetValue(source));
                }
            }
        }
    }
}
