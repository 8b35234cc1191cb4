/*
 * Supplies a read-only collection of query parameters on demand.
 */
namespace Dalrotia.Spotlight.Common.Utils.Networking.Url
{
    public interface IQueryParametersProvider
    {
        IReadOnlyQueryParameterCollection GetQueryParameters();
    }
}
