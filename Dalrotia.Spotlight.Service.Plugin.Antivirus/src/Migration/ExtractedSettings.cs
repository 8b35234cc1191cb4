/*
 * Holds the legacy antivirus settings extracted for migration as two nested structures, one for
 * scanning and one for real-time protection. For Newtonsoft JSON every property must be present,
 * but the two string arrays may be null.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Migration
{
    using Newtonsoft.Json;

    [JsonObject(ItemRequired = Required.Always)]
    public struct ExtractedSettings
    {
        [JsonObject(ItemRequired = Required.Always)]
        public struct ScanSettings
        {
            public bool Archives { get; set; }

            [JsonProperty(Required = Required.AllowNull)]
            public string[] ExcludedPaths { get; set; }
        }

        [JsonObject(ItemRequired = Required.Always)]
        public struct RtpSettings
        {
            [JsonProperty(Required = Required.AllowNull)]
            public string[] ExcludedProcesses { get; set; }
        }

        public ScanSettings Scan { get; set; }

        public RtpSettings Rtp { get; set; }
    }
}
