/*
 * Builds a read-only collection of URL query parameters about unresolved issues for a given URL
 * source.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IUnresolvedIssuesParameterProvider
    {
        IReadOnlyQueryParameterCollection Get(UrlSource source);
    }
}
