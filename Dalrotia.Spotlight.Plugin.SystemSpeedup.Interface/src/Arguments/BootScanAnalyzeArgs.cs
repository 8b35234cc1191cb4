/*
 * Request for a boot scan analysis, tied to a session through ISessionBoundArgs; both flags stay
 * false unless the caller sets them.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    [Serializable]
    public class BootScanAnalyzeArgs : DefaultArgs, ISessionBoundArgs
    {
        public int SessionId { get; set; }
        public bool FromBootWatch { get; set; }
        public bool ForceProtection { get; set; }
    }
}
