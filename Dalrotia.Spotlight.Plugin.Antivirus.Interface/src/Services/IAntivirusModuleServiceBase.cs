/*
 * Contract for reading and setting the antivirus module's status and availability.
 * IsSetStatusProtected takes the same SetStatusArgs as SetStatus, so protection can be checked for
 * the exact change before it is made. Both events carry plain EventArgs, so listeners must query
 * again for the new state.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    public interface IAntivirusModuleServiceBase
    {
        GetStatusResponse GetStatus(GetStatusArgs args);

        DefaultResponse SetStatus(SetStatusArgs args);

        IsSetStatusProtectedResponse IsSetStatusProtected(SetStatusArgs args);

        IsPasswordCorrectResponse IsPasswordCorrect(IsPasswordCorrectArgs args);

        IsModuleAvailableResponse IsModuleAvailable(IsModuleAvailableArgs args);

        event EventHandler<EventArgs> ModuleStatusChanged;

        event EventHandler<EventArgs> ModuleAvailabilityChanged;
    }
}
