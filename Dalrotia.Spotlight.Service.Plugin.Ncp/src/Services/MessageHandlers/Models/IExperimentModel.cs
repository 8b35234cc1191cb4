/*
 * Declares an experiment model whose only operation is applying itself.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal interface IExperimentModel
    {
        void Apply();
    }
}
