/*
 * Serializable payload that carries an installation progress value to handlers of progress-change
 * events.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments
{
    [Serializable]
    public class ProgressChangedArgs : DefaultArgs
    {
        public InstallationProgress Progress { get; set; }
    }
}
