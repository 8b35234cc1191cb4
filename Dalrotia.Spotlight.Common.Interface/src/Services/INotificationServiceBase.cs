/*
 * Serves in-product messages and receives what happened to them: an action run, or the message
 * shown, closed or cancelled, each void. Updated has plain EventArgs, so listeners re-read with
 * GetInProductMessages.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface INotificationServiceBase
    {
        event EventHandler<EventArgs> Updated;

        GetInProductMessagesResponse GetInProductMessages();
        void ExecuteAction(ExecuteActionArgs args);
        void HandleShown(InProductMessageShownArgs args);
        void HandleClosed(InProductMessageClosedArgs args);
        void HandleCancelled(InProductMessageArgs args);
    }
}
