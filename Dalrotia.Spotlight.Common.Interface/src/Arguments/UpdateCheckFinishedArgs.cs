/*
 * Event arguments carrying the UpdateCheckResult of a finished update check.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class UpdateCheckFinishedArgs : DefaultArgs
    {
        public UpdateCheckResult Result { get; set; }
    }
}
