/*
 * Outcome of a driver update run: per-driver success entries, success and failure counts, and
 * whether a reboot is needed.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts
{
    public class DriverUpdateResult
    {
        /// <summary>
        /// Starts with an empty list so entries can be added without a null check. The counts are
        /// set separately and are not derived from the list.
        /// </summary>
        public DriverUpdateResult()
        {
            UpdateInfos = new List<DriverUpdateInfo>();
        }
        public List<DriverUpdateInfo> UpdateInfos { get; set; }

        public int SuccessfulCount { get; set; }

        public int FailedCount { get; set; }

        public bool RebootNeeded { get; set; }
    }

    public class DriverUpdateInfo
    {
        public string DriverHardwareId { get; set; }

        public bool Successful { get; set; }
    }
}
