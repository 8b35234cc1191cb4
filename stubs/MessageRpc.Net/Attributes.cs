// Replaces MessageRpc.Net's contract attributes: the security level, event order, response timeout and instance marks on service interfaces.
using System;

namespace MessageRpc.Net
{
    /// <summary>Trust a caller needs for a member, from Untrusted up to Admin.</summary>
    public enum SecurityLevel
    {
        Untrusted,
        User,
        Trusted,
        TrustedProcess,
        ThisProcess,
        EppService,
        MessageWithCallbackPermission,
        Custom,
        Admin
    }

    /// <summary>How events of a service are delivered against its operations.</summary>
    public enum EventsOrder
    {
        Ordered,
        OperationAfterEvents
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
    public class SecurityAttribute : Attribute
    {
        public SecurityAttribute(SecurityLevel level, string permission = null)
        {
            Level = level;
            Permission = permission;
        }

        public SecurityLevel Level { get; }

        public string Permission { get; }
    }

    [AttributeUsage(AttributeTargets.Event)]
    public class EventsAttribute : Attribute
    {
        public EventsAttribute(EventsOrder order)
        {
            Order = order;
        }

        public EventsOrder Order { get; }
    }

    /// <summary>How long a call waits for its answer, in milliseconds.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ResponseTimeoutAttribute : Attribute
    {
        public ResponseTimeoutAttribute(int milliseconds)
        {
            Milliseconds = milliseconds;
        }

        public int Milliseconds { get; }
    }

    [AttributeUsage(AttributeTargets.Interface)]
    public class SupportMultipleInstancesAttribute : Attribute
    {
    }
}
