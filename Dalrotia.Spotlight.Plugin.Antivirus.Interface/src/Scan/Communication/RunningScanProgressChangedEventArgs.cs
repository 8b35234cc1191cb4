/*
 * Serializable arguments pairing a scan session id with a ScanProgressDto snapshot of that scan's
 * progress.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication
{
    [Serializable]
    public class RunningScanProgressChangedEventArgs : DefaultArgs
    {
        public string SessionId { get; set; }
        public ScanProgressDto Progress { get; set; }
    }
}
