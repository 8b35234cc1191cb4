/*
 * Contract for enriching a Product; Enrich returns nothing, so its effects are side effects.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Interface.Services.MessageHandlers
{
    using Dalrotia.Oxygen.Ncp.Commands;

    public interface IProductEnricher
    {
        void Enrich(Product product);
    }
}
