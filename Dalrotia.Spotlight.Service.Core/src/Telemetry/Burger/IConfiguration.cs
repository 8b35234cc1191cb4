/*
 * Provides the base endpoint from which request URIs are created.
 */
namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    interface IConfiguration
    {
        IEndpoint BaseEndpoint { get; }
    }
}
