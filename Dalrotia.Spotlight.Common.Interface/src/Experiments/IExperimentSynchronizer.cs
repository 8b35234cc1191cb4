/*
 * Works on the statically imported Device.OthersData type, updating or populating experiment data
 * from it, or switches to a local experiment instead.
 */
using static Dalrotia.Acp.Resources.ConnectServices.Device;

namespace Dalrotia.Spotlight.Common.Interface.Experiments
{
    public interface IExperimentSynchronizer
    {
        void UpdateExperimentData(OthersData othersData);

        void PopulateExperimentData(OthersData othersData);

        void UseLocalExperiment();
    }
}
