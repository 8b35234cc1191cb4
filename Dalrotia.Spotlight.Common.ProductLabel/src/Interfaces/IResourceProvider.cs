/*
 * Names the style groups a product may supply and declares GetResources, which returns a
 * collection of WPF ResourceDictionary objects for a given ColorScheme.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Dalrotia.Spotlight.Common.ProductLabel.Base;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public enum StyleName
    {
        LookAndFeel,
        DarkColorScheme,
        BrightColorScheme,
        Visual,
        Images,
        BrightImages,
        DarkImages,
        ColorPalette
    }

    public interface IResourceProvider
    {
        Collection<ResourceDictionary> GetResources(ColorScheme scheme);
    }
}
