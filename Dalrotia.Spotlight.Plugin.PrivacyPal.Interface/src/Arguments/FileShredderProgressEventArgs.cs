using System;

#pragma warning disable CS1591
namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// Event arguments for 'ShredProgress' event.
    /// </summary>
    [Serializable]
    public sealed class FileShredderProgressEventArgs : Common.Interface.Arguments.DefaultArgs
    {
        /// <summary>
        /// Progress of the shred run, on the scale the shredder service reports.
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// true if shred process was canceled.
        /// </summary>
        public bool IsCanceled { get; set; }

        public string CurrentFileName { get; set; }

        /// <summary>
        /// Pass reached on CurrentFileName, read against TotalPassesPerFile, for example 2 of 3.
        /// </summary>
        public int CurrentFilePass { get; set; }

        public int TotalPassesPerFile { get; set; }
    }
}
