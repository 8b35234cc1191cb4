/*
 * Wraps a Progress value in event arguments, built either from a percent and optional texts or
 * passed in whole.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Interface
{
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Omitted text fields become empty strings rather than null.
        /// </summary>
        public ProgressEventArgs(double percent, string infoLocId = "", string infoParameter = "", string lastItemScanned = "")
        {
            Progress = new Progress
            {
                Percent = percent,
                InfoLocId = infoLocId,
                InfoParameter = infoParameter,
                LastItemScanned = lastItemScanned
            };
        }

        public ProgressEventArgs(Progress progress)
        {
            // Stores the given instance as is, so a null argument leaves Progress null.
            Progress = progress;
        }

        public Progress Progress { get; }
    }
}
