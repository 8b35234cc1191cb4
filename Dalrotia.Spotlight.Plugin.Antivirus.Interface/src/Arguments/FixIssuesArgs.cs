/*
 * Wraps an AntivirusOverallStatus in a serializable DefaultArgs so it can be passed with a request
 * to fix issues.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class FixIssuesArgs : DefaultArgs
    {
        public AntivirusOverallStatus AntivirusOverallStatus { get; set; }
    }
}
