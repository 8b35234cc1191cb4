/*
 * Returns the current status on request and pushes changes through StatusChanged with
 * StatusServiceArgs.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IStatusServiceBase
    {
        event EventHandler<StatusServiceArgs> StatusChanged;

        StatusResponse GetStatus();
    }
}
