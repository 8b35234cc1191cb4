/*
 * Starts a scan for a session at a ScannerStartPriority; a Priority that is never set is Low, the
 * enum's zero value.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer
{
    [Serializable]
    public class ScannerStartScanArgs : DefaultArgs, ISessionBoundArgs
    {

        #region implement ISessionBoundArgs

        public int SessionId { get; set; }

        #endregion

        public ScannerStartPriority Priority { get; set; }
    }
}
