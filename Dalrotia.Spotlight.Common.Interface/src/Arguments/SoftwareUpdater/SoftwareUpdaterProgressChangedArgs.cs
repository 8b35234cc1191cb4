/*
 * Event arguments with the updater's current progress as an integer.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SoftwareUpdaterProgressChangedArgs : DefaultArgs
    {
        public int Progress { get; set; }
    }
}
