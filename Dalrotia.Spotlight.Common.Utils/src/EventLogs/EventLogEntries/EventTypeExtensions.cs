/*
 * Names an event type by its enum description, also passing "Error event" to
 * EnumValues.GetDescription.
 */
using Dalrotia.Spotlight.Core.Enums;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    public static class EventTypeExtensions
    {
        public static string GetName(this EventType eventType)
        {
            return EnumValues.GetDescription(eventType, "Error event");
        }
    }
}
