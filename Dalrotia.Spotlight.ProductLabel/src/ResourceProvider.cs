/*
 * Supplies WPF resource dictionaries: color schemes are loaded from this assembly and every other
 * style is taken from the base provider.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using DryIocAttributes;
using System.Reflection;
using System.Windows;

namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    [ExportEx(typeof(IResourceProvider))]
    public class ResourceProvider : BaseResourceProvider, IResourceProvider
    {
        protected override ResourceDictionary GetStyle(StyleName styleName)
        {
            if (IsColorScheme(styleName))
            {
                // GetExecutingAssembly resolves to the assembly that holds this class, so color
                // schemes come from its resources rather than from the base library.
                return LoadColorScheme(styleName, Assembly.GetExecutingAssembly());
            }
            return GetBaseStyle(styleName);
        }
    }
}
