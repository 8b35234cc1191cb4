/*
 * Holds two enums for antivirus job kinds and scan profiles. ProfileType travels through JSON as a
 * numeric string, while JobType carries no converter attribute of its own.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources
{
    public enum JobType
    {
        Scan,
        Update
    }


    /// <summary>
    /// StringEnumConverter uses each EnumMember value, so a profile is written as its number in
    /// quotes. For example, Rootkit (0x9) is written as "9", and reading "9" gives Rootkit back.
    /// Each EnumMember string equals the member's decimal value, so a new member must keep the two
    /// matching.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProfileType
    {
        [EnumMember(Value = "0")] Default = 0,
        [EnumMember(Value = "1")] Folder = 1,
        [EnumMember(Value = "2")] Floppy = 2,
        [EnumMember(Value = "3")] Documents = 3,
        [EnumMember(Value = "4")] Systemfolder = 4,
        [EnumMember(Value = "5")] Removable = 5,
        [EnumMember(Value = "6")] Local = 6,
        [EnumMember(Value = "7")] All =7,
        [EnumMember(Value = "8")] ProcessScan = 8,
        [EnumMember(Value = "9")] Rootkit = 0x9,
        [EnumMember(Value = "10")] Qurantine = 0xa,
        [EnumMember(Value = "11")] SystemScan = 0xb,
        [EnumMember(Value = "12")] MyMusic = 0xc,
        [EnumMember(Value = "13")] MyPictures = 0xd,
        [EnumMember(Value = "14")] MyVideos = 0xe,
        [EnumMember(Value = "15")] ObsoleteVmWare = 0xf,
        [EnumMember(Value = "16")] Quickscan = 16,
        [EnumMember(Value = "17")] UserDefault = 17
    }
}
