using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Remediation without the toolkit: the older engine reports no real-time remediations, so none
    /// is ever started and StatusChanged is never raised.
    /// </summary>
    internal sealed class LegacyRemediation : IRemediation
    {
#pragma warning disable 67
        public event EventHandler<RemediationStatusEventArgs> StatusChanged;
#pragma warning restore 67

        public RemediationStatus GetStatus()
        {
            return RemediationStatus.NotStarted;
        }
    }
}
