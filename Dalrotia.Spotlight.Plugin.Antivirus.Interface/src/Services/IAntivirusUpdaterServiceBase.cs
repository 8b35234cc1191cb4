/*
 * Contract for reading update status, starting an update and repairing update errors. The two
 * actions return only a DefaultResponse, and status changes arrive through UpdateStatusChanged.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    public interface IAntivirusUpdaterServiceBase
    {
        AntivirusUpdateStatusResponse GetUpdateStatus();

        DefaultResponse StartUpdate(AntivirusUpdaterArgs args);
        
        DefaultResponse FixUpdateErrors();

        event EventHandler<AntivirusUpdaterStatusNotificationArgs> UpdateStatusChanged;
    }
}
