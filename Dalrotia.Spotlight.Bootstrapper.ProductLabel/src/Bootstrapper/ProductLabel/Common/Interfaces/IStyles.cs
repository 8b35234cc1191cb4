/*
 * Lists the style resource sets and the contract that returns one as a ResourceDictionary.
 */
using System.Windows;

namespace Dalrotia.Spotlight.Bootstrapper.ProductLabel.Common.Interfaces
{
    public enum StyleName
    {
        ColorPalette,
        DarkColorScheme,
        Images,
        VectorGraphics,
        Visuals
    }

    public interface IStyles
    {
        ResourceDictionary GetStyle(StyleName styleName);
    }
}
