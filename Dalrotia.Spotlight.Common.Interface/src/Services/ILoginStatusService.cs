/*
 * Connect starts a connection. Two events with plain EventArgs report that license activation
 * failed or that its status was reset.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ILoginStatusService
    {
        event EventHandler<EventArgs> LicenseActivationFailed;
        event EventHandler<EventArgs> LicenseActivationStatusReset;

        DefaultResponse Connect();
    }
}
