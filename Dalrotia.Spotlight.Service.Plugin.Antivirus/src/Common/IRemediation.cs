/*
 * Remediation status can be polled with GetStatus or followed as it changes through the
 * StatusChanged event.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IRemediation
    {
        event EventHandler<RemediationStatusEventArgs> StatusChanged;
        RemediationStatus GetStatus();
    }
}
