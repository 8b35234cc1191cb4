/*
 * Supplies the query parameters that UrlQueryEnricher merges into the URIs it enriches.
 */
namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    public interface IQueryParametersProvider
    {
        IReadOnlyQueryParameterCollection GetQueryParameters();
    }
}
