/*
 * Runs registration and returns the outcome as a DefaultResponse.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.UserProfile
{
    interface IUserProfileModel
    {
        DefaultResponse Register();
    }
}
