/*
 * One-way reports: a general telemetry send plus notices that a message was shown or closed, none
 * returning a result.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface INcpTelemetryService
    {
        void Send(NcpTelemetryArgs telemetry);
        void MessageShown(NcpMessageShownArgs args);
        void MessageClosed(NcpMessageClosedArgs args);
    }
}
