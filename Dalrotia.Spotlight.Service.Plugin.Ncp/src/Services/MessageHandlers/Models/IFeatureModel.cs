/*
 * Declares a feature model whose only operation is applying itself.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal interface IFeatureModel
    {
        void Apply();
    }
}
