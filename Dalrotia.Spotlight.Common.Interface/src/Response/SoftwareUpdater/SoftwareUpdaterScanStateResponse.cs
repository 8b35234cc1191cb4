/*
 * Response wrapping a ScanState in Maybe, making a missing state explicit instead of null.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater
{
    using Dalrotia.Functional;

    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

    [System.Serializable]
    public class SoftwareUpdaterScanStateResponse : DefaultResponse
    {
        public Maybe<ScanState> State { get; set; }
    }
}
