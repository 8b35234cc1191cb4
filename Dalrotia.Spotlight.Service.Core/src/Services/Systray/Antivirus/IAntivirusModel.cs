/*
 * Groups the antivirus actions. These are starting a scan for a scan profile id, opening
 * management, updating, enabling real-time protection and snoozing it for a TimeSpan. It also
 * reads the guard protection settings and the last update time, which may be absent.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Antivirus
{
    interface IAntivirusModel
    {
        StartScanResponse StartScan(ScanProfileId scanProfileId);
        DefaultResponse ManageAntivirus();
        DefaultResponse UpdateAntivirus();
        DefaultResponse EnableRealtimeProtection();
        DefaultResponse SnoozeRealTimeProtection(TimeSpan duration);
        IsSetStatusProtectedResponse GetGuardSettingsProtection();
        Maybe<DateTime> GetLastUpdate();
    }
}
