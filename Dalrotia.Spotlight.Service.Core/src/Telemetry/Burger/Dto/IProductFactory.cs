/*
 * Creates a Product object without taking any input.
 */
namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    interface IProductFactory
    {
        Product Create();
    }
}
