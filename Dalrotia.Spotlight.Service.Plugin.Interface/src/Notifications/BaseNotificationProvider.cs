/*
 * Gives notification providers a do-nothing base: the three lifecycle callbacks are empty unless
 * overridden, and subclasses announce triggers by calling the protected raise helpers, which fire
 * Created or Canceled.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Interface.Notifications
{
    public class BaseNotificationProvider : INotificationProvider
    {
        public event EventHandler<TriggerEventArgs> Created;

        public event EventHandler<TriggerEventArgs> Canceled;

        public virtual void OnReady(Trigger trigger)
        {
        }

        public virtual void OnClosed(Trigger trigger)
        {
        }

        public virtual void OnCancelled(Trigger trigger)
        {
        }

        protected void RaiseTriggerCreated(Trigger trigger)
        {
            // The null-conditional call skips raising when no handler is subscribed, so no
            // exception occurs.
            Created?.Invoke(this, new TriggerEventArgs(trigger));
        }

        protected void RaiseTriggerCancelled(Trigger trigger)
        {
            Canceled?.Invoke(this, new TriggerEventArgs(trigger));
        }
    }
}
