/*
 * Declares two builders of the device's OthersData: a basic set and an update set.
 */
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Spotlight.Service.Core.Devices
{
    public interface IOthersDataFactory
    {
        Device.OthersData CreateBasicData();

        Device.OthersData CreateUpdateData();
    }
}
