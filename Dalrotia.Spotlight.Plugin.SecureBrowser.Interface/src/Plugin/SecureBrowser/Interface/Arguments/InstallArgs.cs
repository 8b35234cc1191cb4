/*
 * Carries the options for an install request in a serializable form.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;

namespace Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments
{
    [Serializable]
    public class InstallArgs : DefaultArgs
    {
        /// <summary>
        /// UI unless the caller sets another source.
        /// </summary>
        public RunSource RunSource { get; set; } = RunSource.UI;
        public bool SetAsDefaultBrowser { get; set; }
    }
}
