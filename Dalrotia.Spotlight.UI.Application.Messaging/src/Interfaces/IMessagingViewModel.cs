/*
 * Base contract for messaging view models: a settable InProductMessage; events for shown, closed,
 * cancelled and close-requested; and OnShowView, which receives the previously shown view model.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IMessagingViewModel : IClosedAware
    {
        InProductMessage Message { get; set; }
        event EventHandler<InProductMessageShownEventArgs> Shown;
        event EventHandler<InProductMessageClosedEventArgs> Closed;
        event EventHandler<InProductMessageEventArgs> Cancelled;
        event EventHandler CloseRequested;
        void OnShowView(object previousViewModel);
    }
}
