/*
 * Pairs SmartScanMessage, a request with no fields, with SmartScanStats, a set of scan counters
 * and flags; the counters are plain longs with no checks between them.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class SmartScanMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{EA599D00-EF56-461F-8F4C-0697417097B9}");

        public static Type ReturnType => typeof(SmartScanStats);

        public SmartScanMessage()
        {
            Id = MessageId;
        }
    }
    
    [Serializable]
    public class SmartScanStats
    {
        public bool HasScanResults { get; set; }
        public long TotalIssuesCount { get; set; }
        public long DetectedIssuesCount { get; set; }
        public long ResolvedIssuesCount { get; set; }
        public long OutdatedAppsCount { get; set; }
        /// <summary>
        /// A size rather than a count, held in a long; this class does not fix its unit.
        /// </summary>
        public long JunkFilesSize { get; set; }
        public long RegistryIssuesCount { get; set; }
        public long StartupIssuesCount { get; set; }
        public long UnresolvedMalwareCount { get; set; }
        public bool IsUnsecureWifiDetected { get; set; }
    }
}
