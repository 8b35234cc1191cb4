/*
 * Names the cleaners and scanners, and defines a serializable progress report carrying a status,
 * progress, issues fixed and space freed.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer
{
    public enum CleanerName
    {
        Junk = 0,
        Registry = 1,
        Privacy = 2,
        Recycle = 3,
        Msi = 4,
        Boot = 5,
        SystemCleaner = 6,
        RegistryCleaner = 7,
        PrivacyCleaner = 8,
        RegistryPrivacyCleaner = 9,
        DataUsageScanner = 10,
        BootScanner = 11,
        BootTime = 12
    }

    [Serializable]
    public class MasterCleanerProgressArgs : DefaultArgs
    {
        public EResponse Status { get; set; }
        public double Progress { get; set; }
        public long IssuesFixed { get; set; }
        /// <summary>
        /// SpaceFreed and IssuesFixed are long counts, so large totals do not overflow an int.
        /// </summary>
        public long SpaceFreed { get; set; }
    }
}
