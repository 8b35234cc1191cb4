/*
 * Response wrapping a ScanResult in Maybe, so a missing result is expressed explicitly instead of
 * through null.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater.OpswatSdk
{
    using Dalrotia.Functional;

    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

    [System.Serializable]
    public class ScanResultResponse : DefaultResponse
    {
        public Maybe<ScanResult> Result { get; set; }
    }
}
