/*
 * Starts a scan or an update, each returning only a status, and reads back the last scan result
 * and the current status. StatusChanged and LastUpdateAttemptTimestampChanged push changes, so
 * subscribe before starting an operation.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.OpswatSdk;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater.OpswatSdk;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    public interface IOpswatSdkService
    {
        event EventHandler<StatusChangedArgs> StatusChanged;
        event EventHandler<LastUpdateAttemptChangedArgs> LastUpdateAttemptTimestampChanged;

        DefaultResponse InitiateScan(InitiateScanArgs args);
        DefaultResponse InitiateUpdate(InitiateUpdateArgs args);
        ScanResultResponse GetLastScanResult();
        OpswatSdkStatusResponse GetStatus();
    }
}
