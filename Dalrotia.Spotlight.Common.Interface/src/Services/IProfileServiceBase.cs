/*
 * Returns the profile. ProfileChanged has no payload, so listeners call GetProfile again.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IProfileServiceBase
    {
        event EventHandler<EventArgs> ProfileChanged;
        
        ProfileResponse GetProfile();
    }
}
