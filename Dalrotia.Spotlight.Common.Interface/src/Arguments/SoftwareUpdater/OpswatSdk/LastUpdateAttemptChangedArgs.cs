/*
 * Event arguments with the new last update attempt time as a DateTimeOffset, which keeps its UTC
 * offset.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.OpswatSdk
{
    [Serializable]
    public class LastUpdateAttemptChangedArgs : DefaultArgs
    {
        public DateTimeOffset LastUpdateAttempt { get; set; }
    }
}
