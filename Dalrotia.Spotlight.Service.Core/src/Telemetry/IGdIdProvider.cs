/*
 * Returns the GdId value as a plain string, not wrapped in Maybe.
 */
namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    public interface IGdIdProvider
    {
        string GetGdId();
    }
}
