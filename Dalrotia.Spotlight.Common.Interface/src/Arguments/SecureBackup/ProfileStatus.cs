/*
 * Progress snapshot of a running backup profile: current item and file, byte positions and totals,
 * file counters and the last error code. Sizes, positions and remaining or inspected file totals
 * use long, while the backed-up, skipped and error counters, Progress and the status codes use
 * int.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public class ProfileStatus
    {
        public string ItemName { get; set; }
        public string FileName { get; set; }
        public string TopLevelItem { get; set; }
        public string SpecialActionData { get; set; }
        /// <summary>
        /// SpecialAction, ProcessStatus and WorkActionStatus are raw integer codes; no enum for
        /// them is defined here.
        /// </summary>
        public int SpecialAction { get; set; }
        public int ProcessStatus { get; set; }
        public long CurrentFileSize { get; set; }
        public long CurrentFilePosition { get; set; }
        public long TotalProgress { get; set; }
        public long TotalSize { get; set; }
        public long FilesRemaining { get; set; }
        public long FilesInspected { get; set; }
        public int FilesBackedUp { get; set; }
        public int FilesAutoSkip { get; set; }
        public int FilesErrors { get; set; }
        public int LastError { get; set; }
        public int Progress { get; set; }
        public int WorkActionStatus { get; set; }
    }
}
