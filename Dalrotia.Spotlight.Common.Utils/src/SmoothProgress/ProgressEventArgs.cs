/*
 * Event data carrying one progress value as a double percentage.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.SmoothProgress
{
    public class ProgressEventArgs : EventArgs
    {
        public double Progress { get; set; }
    }
}
