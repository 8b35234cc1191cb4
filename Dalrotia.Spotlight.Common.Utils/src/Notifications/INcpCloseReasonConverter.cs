/*
 * Turns a close reason given as a string into a CloseReason value.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Common.Utils.Notifications
{
    public interface INcpCloseReasonConverter
    {
        CloseReason Convert(string closeReason);
    }
}
