/*
 * Returns the user profile status and raises a plain StatusChanged event.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    interface IUserProfileStatusProvider
    {
        event EventHandler StatusChanged;
        UserProfileStatus GetStatus();
    }
}
