/*
 * Shared message base: Name yields the runtime class name, such as AccountMessage, and
 * MessageBase<T> adds a typed Payload.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class MessageBase
    {
        public bool Result { get; set; }

        public string Name => GetType().Name;

        public Guid Id { get; set; }
    }

    [Serializable]
    public class MessageBase<T> : MessageBase
    {
        public T Payload { get; set; }
    }
}
