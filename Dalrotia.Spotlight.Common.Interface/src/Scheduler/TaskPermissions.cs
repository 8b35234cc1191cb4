/*
 * Flag set of allowed operations on a task: None is 0, and Full is Editable | Deletable, which is
 * 3.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    /// <summary>
    /// A value of 3 matches Full exactly, so it serializes as the single name Full.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [Flags]
    public enum TaskPermissions
    {
        [EnumMember(Value = "None")]
        None = 0,

        [EnumMember(Value = "Editable")]
        Editable = 0x01,

        [EnumMember(Value = "Deletable")]
        Deletable = 0x02,

        [EnumMember(Value = "Full")]
        Full = Editable | Deletable
    }
}
