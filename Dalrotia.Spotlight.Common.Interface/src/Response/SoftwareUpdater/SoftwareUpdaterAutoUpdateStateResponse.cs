/*
 * Response carrying an AutoUpdateState value alongside the status inherited from the base
 * response.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater
{
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

    [System.Serializable]
    public class SoftwareUpdaterAutoUpdateStateResponse : DefaultResponse
    {
        public AutoUpdateState State { get; set; }
    }
}
