/*
 * Defines the repeat kinds a task can have. StringEnumConverter writes the EnumMember text, so
 * Daily appears in JSON as "Daily" rather than 3.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TaskFrequency
    {
        /// <summary>
        /// OnDemand is 0, so an unassigned TaskFrequency reads as OnDemand.
        /// </summary>
        [EnumMember(Value = "OnDemand")]
        OnDemand = 0,

        [EnumMember(Value = "OnceOnNextReboot")]
        OnceOnNextReboot = 1,

        [EnumMember(Value = "Hourly")]
        Hourly = 2,

        [EnumMember(Value = "Daily")]
        Daily = 3,

        [EnumMember(Value = "Weekly")]
        Weekly = 4,

        [EnumMember(Value = "Monthly")]
        Monthly = 5,

        [EnumMember(Value = "Custom")]
        Custom = 6
    }
}
