/*
 * Carries a batch of message changes, each a (MessageId, State) pair marked New, Updated or
 * Deleted.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class MessageUpdatedEventArgs : MessageBase
    {
        public enum MessageState
        {
            New,
            Updated,
            Deleted
        }

        public static readonly Guid MessageId = new Guid("{A11B02F6-7293-4A5F-A5EB-EFF6C0B27855}");
        public static Type ReturnType => typeof(Nil);

        public MessageUpdatedEventArgs()
        {
            Id = MessageId;
            // Starts empty, so callers can add pairs at once without a null check.
            Messages = new List<(string MessageId, MessageState State)>();
        }

        public List<(string MessageId, MessageState State)> Messages { get; set; }
    }
}
