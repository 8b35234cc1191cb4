/*
 * Tags a task with the component it came from. JSON carries the EnumMember text such as
 * "Antivirus", so editing a Value changes the wire format.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TaskOrigin
    {
        [EnumMember(Value = "Internal")] 
        Internal = 0 ,

        [EnumMember(Value = "Antivirus")]
        Antivirus = 1,
        
        [EnumMember(Value = "SoftwareUpdater")]
        SoftwareUpdater = 2,

        [EnumMember(Value = "Spotlight")]
        Spotlight = 3
    }
}
