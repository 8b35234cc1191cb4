/*
 * A single call returning user info in a UserInfoResponse.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IUserInfoServiceBase
    {
        UserInfoResponse GetUserInfo();
    }
}
