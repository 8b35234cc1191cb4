/*
 * Event arguments carrying the latest update attempt as an UpdateAttempt object rather than a bare
 * timestamp.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SoftwareUpdaterLastUpdateAttemptChangedArgs : DefaultArgs
    {
        public UpdateAttempt Attempt { get; set; }
    }
}
