/*
 * Defines the scanner start priorities and the start request for a session.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer
{
    [Serializable]
    public enum ScannerStartPriority
    {
        /// <summary>
        /// Low is 0 and Normal is set to 2, so High follows as 3, and the value 1 has no name.
        /// </summary>
        Low,
        Normal = 2,
        High
    }

    [Serializable]
    public class MasterServiceStartArgs : DefaultArgs, ISessionBoundArgs
    {
        public int SessionId { get; set; }
    }
}
