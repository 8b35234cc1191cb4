/*
 * Declares a handler that tries a display notification in a context and session, reporting one of
 * the HandleResult values.
 */
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Ncp;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification
{
    internal interface IDisplayNotificationHandler
    {
        HandleResult TryHandle(DisplayNotificationMessage message,
            DisplayContext displayContext,
            SessionId sessionId);
    }

    internal enum HandleResult
    {
        Unhandled,
        HandledSuccessfully,
        HandledUnsuccessfully,
        /// <summary>
        /// An alias sharing Unhandled's value, so the two names compare equal.
        /// </summary>
        NotHandled = Unhandled
    }
}
