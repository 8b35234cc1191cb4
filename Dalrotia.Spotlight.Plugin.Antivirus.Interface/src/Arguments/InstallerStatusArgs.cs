/*
 * Serializable event arguments that carry a changed installation status or the installation
 * progress.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class InstallationStatusChangedArgs : DefaultArgs
    {
        /// <summary>
        /// Nullable, so a status-changed notification may carry no status value at all.
        /// </summary>
        public InstallationStatus? Status { get; set; }
    }

    [Serializable]
    public class ProgressChangedArgs : DefaultArgs
    {
        public InstallationProgress Progress { get; set; }
    }
}
