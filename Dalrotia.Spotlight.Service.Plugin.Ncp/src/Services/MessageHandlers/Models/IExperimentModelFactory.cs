/*
 * Declares building an experiment model from an ApplyExperimentInput, ready for Apply.
 */
using Dalrotia.Oxygen.Ncp.Bridge.Api.Core;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal interface IExperimentModelFactory
    {
        IExperimentModel Create(ApplyExperimentInput input);
    }
}
