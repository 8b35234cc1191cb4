/*
 * Creates a Platform object without taking any input.
 */
namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    interface IPlatformFactory
    {
        Platform Create();
    }
}
