/*
 * Arguments that start an updater scan, carrying a Timeout that is TimeSpan.Zero if left unset.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.OpswatSdk
{
    [Serializable]
    public class InitiateScanArgs : DefaultArgs
    {
        public TimeSpan Timeout { get; set; }
    }
}
