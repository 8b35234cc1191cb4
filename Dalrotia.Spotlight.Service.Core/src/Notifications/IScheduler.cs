/*
 * Declares the message scheduler. Add takes a message, and separate calls remove cancelled and
 * shown messages. The Ready, Skipped and Suppressed events report outcomes, and Skipped carries
 * its own event args type.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface IScheduler
    {
        event EventHandler<InProductMessageEventArgs> Ready;

        event EventHandler<SkipInProductMessageEventArgs> Skipped;

        event EventHandler<InProductMessageEventArgs> Suppressed;

        void Add(InProductMessage message);

        void RemoveCancelled(InProductMessage message);

        void RemoveShown(InProductMessage message);
    }
}
