/*
 * Response carrying a UserInfo object alongside the base response status.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Spotlight.Common.Interface.Services;

    [System.Serializable]
    public class UserInfoResponse : DefaultResponse
    {
        public UserInfo Info { get; set; }
    }
}
