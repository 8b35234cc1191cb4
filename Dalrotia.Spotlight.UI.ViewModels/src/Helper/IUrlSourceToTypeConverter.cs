/*
 * Converts a UrlSource into the matching UrlType.
 */
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IUrlSourceToTypeConverter
    {
        UrlType Convert(UrlSource source);
    }
}
