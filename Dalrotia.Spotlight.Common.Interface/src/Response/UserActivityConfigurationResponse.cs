/*
 * Response carrying a UserActivityConfiguration object alongside the status inherited from the
 * base response.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Spotlight.Common.Interface.Services.Systray;

    [System.Serializable]
    public class UserActivityConfigurationResponse : DefaultResponse
    {
        public UserActivityConfiguration Configuration { get; set; }
    }
}
