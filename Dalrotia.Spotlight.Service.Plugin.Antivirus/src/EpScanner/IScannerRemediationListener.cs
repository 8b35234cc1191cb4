/*
 * Exposes the detections collected during a scan as a read-only collection. The listener is
 * disposable.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    internal interface IScannerRemediationListener : IDisposable
    {
        IReadOnlyCollection<Detection> Detections { get; }
    }
}
