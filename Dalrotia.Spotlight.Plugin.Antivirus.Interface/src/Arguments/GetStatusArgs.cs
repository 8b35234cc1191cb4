/*
 * Carries the antivirus module whose status a caller requests, on top of the shared default
 * arguments.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class GetStatusArgs : DefaultArgs
    {
        public AntivirusModule Module { get; set; }
    }
}
