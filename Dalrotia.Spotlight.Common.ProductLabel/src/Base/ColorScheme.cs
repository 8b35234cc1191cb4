/*
 * The two color schemes that IResourceProvider.GetResources builds resources for.
 */
namespace Dalrotia.Spotlight.Common.ProductLabel.Base
{
    public enum ColorScheme
    {
        Dark,
        Bright
    }
}
