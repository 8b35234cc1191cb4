/*
 * Response wrapping the SDK Status in Maybe, so the absence of a status is explicit rather than
 * null.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater.OpswatSdk
{
    using Dalrotia.Functional;

    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

    [System.Serializable]
    public class OpswatSdkStatusResponse : DefaultResponse
    {
        public Maybe<Status> Status { get; set; }
    }
}
