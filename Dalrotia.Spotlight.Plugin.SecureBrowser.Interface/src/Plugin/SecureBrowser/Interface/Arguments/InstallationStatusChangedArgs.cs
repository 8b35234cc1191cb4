/*
 * Serializable payload for installation status change events.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;

namespace Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments
{
    [Serializable]
    public class InstallationStatusChangedArgs : DefaultArgs
    {
        /// <summary>
        /// Nullable, so a handler may receive no status at all.
        /// </summary>
        public InstallationStatus? Status { get; set; }
    }
}
