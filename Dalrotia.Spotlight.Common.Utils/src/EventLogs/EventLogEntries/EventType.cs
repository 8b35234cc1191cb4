using System.ComponentModel;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    /// <summary>
    /// Basic event types
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Unhandled application crash
        /// </summary>
        [Description("Unhandled crash")]
        ApplicationCrash,

        /// <summary>
        /// Basic error event
        /// </summary>
        [Description("Unhandled event")]
        Error
    }
}
