/*
 * Serializable containers for a list of quarantine items and for the counts that a restore
 * reports.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class QuarantineListArgs : DefaultArgs
    {
        /// <summary>
        /// Not initialized, so Items is null until it is set.
        /// </summary>
        public List<QuarantineItem> Items { get; set; }
    }

    [Serializable]
    public class RestoreResultArgs : DefaultArgs
    {
        /// <summary>
        /// Each count is an independent int, and nothing here ties the counts to a total.
        /// </summary>
        public int RestoredToSource { get; set; }
        public int RestoredToDefault { get; set; }
        public int RestoreFailed { get; set; }
        public int WhitelistFailed { get; set; }
        public string DefaultLocation { get; set; }
    }
}
