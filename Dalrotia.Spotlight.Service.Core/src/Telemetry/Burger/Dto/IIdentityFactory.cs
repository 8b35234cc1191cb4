/*
 * Creates an Identity object without taking any input.
 */
namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    interface IIdentityFactory
    {
        Identity Create();
    }
}
