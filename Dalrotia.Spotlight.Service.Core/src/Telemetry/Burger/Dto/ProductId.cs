/*
 * A single product identifier with the explicit value 500.
 */
namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    enum ProductId
    {
        Dalrotia = 500        
    }
}
