/*
 * Contract for reading protection status and fixing issues. FixIssues returns only a
 * DefaultResponse, so the resulting status comes from GetProtectionStatus or
 * ProtectionStatusChanged.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    public interface IProtectionStatusServiceBase
    {
        ProtectionStatusResponse GetProtectionStatus(GetProtectionStatusArgs args);

        DefaultResponse FixIssues(FixIssuesArgs args);

        event EventHandler<ProtectionStatusChangedEventArgs> ProtectionStatusChanged;
    }
}
