/*
 * Pairs an updater error code with the SDK error behind it, if any. SdkError is null when none is
 * given, as for invalid products.
 */
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    internal readonly struct ErrorResult
    {
        public ErrorResult(ErrorCode code, OpswatSdkError sdkError = null)
        {
            Code = code;
            SdkError = sdkError;
        }

        public ErrorCode Code { get; }
        public OpswatSdkError SdkError { get; }
    }
}
