/*
 * Raises StatusChanged with the new systray status. Status is an alias for the common
 * SystrayStatus type.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    using Status = Common.Interface.Services.Systray.SystrayStatus;

    interface ISystrayStatusFeed
    {
        event EventHandler<Status> StatusChanged;
    }
}
