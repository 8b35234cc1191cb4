/*
 * Event data telling Updated subscribers whether a message was added, skipped or removed.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public sealed class NotificationUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Builds a new instance on every call so that it can carry the message's content source.
        /// </summary>
        public static NotificationUpdateEventArgs Added(ContentSource source)
        {
            return new NotificationUpdateEventArgs(UpdateKind.Add, source);
        }

        /// <summary>
        /// Skipped and Removed are shared instances whose Source is always ContentSource.Unknown.
        /// </summary>
        public static readonly NotificationUpdateEventArgs Skipped = new NotificationUpdateEventArgs(UpdateKind.Skip);
        public static readonly NotificationUpdateEventArgs Removed = new NotificationUpdateEventArgs(UpdateKind.Remove);

        public UpdateKind Kind { get; }
        public ContentSource Source { get; }

        /// <summary>
        /// The constructor is private, so Added, Skipped and Removed are the only ways to get an
        /// instance.
        /// </summary>
        private NotificationUpdateEventArgs(UpdateKind kind, ContentSource source = ContentSource.Unknown)
        {
            Kind = kind;
            Source = source;
        }
    }
}
