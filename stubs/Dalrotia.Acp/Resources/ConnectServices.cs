// Replaces the backend ("connect services") resource classes of the maker's Dalrotia.Acp library: apps, licenses, devices, URLs, actions.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dalrotia.Acp.Resources.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrotia.Acp.Resources.ConnectServices
{
    /// <summary>
    /// Kind of a license. The old and new backends name the same kinds differently, so several names share a value:
    /// UNKNOWN is Unknown; ECFREE and Unlicensed are Free; Paid, Premium and PRO are Subscription. Written as the
    /// lower-case first name ("subscription"); read from any of the names, ignoring case.
    /// </summary>
    [JsonConverter(typeof(LicenseTypeConverter))]
    public enum LicenseType
    {
        None = -1,
        Unknown = 0,
        UNKNOWN = Unknown,
        Free = 1,
        ECFREE = Free,
        Unlicensed = Free,
        Trial = 2,
        Subscription = 3,
        Paid = Subscription,
        Premium = Subscription,
        PRO = Subscription,
        APP = 4,
        ANTIRESCUEKIT = 5
    }

    internal sealed class LicenseTypeConverter : JsonConverter<LicenseType>
    {
        public override void WriteJson(JsonWriter writer, LicenseType value, JsonSerializer serializer)
        {
            writer.WriteValue(ToWireName(value));
        }

        public override LicenseType ReadJson(JsonReader reader, Type objectType, LicenseType existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Integer)
            {
                return (LicenseType)Convert.ToInt32(reader.Value);
            }

            var text = reader.Value as string;
            return !string.IsNullOrEmpty(text) && Enum.TryParse(text.Replace("-", string.Empty).Replace("_", string.Empty), true, out LicenseType type)
                ? type
                : LicenseType.Unknown;
        }

        internal static string ToWireName(LicenseType value)
        {
            switch (value)
            {
                case LicenseType.Free: return "free";
                case LicenseType.Trial: return "trial";
                case LicenseType.Subscription: return "subscription";
                case LicenseType.APP: return "app";
                case LicenseType.ANTIRESCUEKIT: return "antirescuekit";
                case LicenseType.None: return "none";
                default: return "unknown";
            }
        }
    }

    /// <summary>Kind of an app: a single app (StandardApp, also called Standalone), a bundle of apps, or a native one.</summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AppType
    {
        [EnumMember(Value = "standard_app")]
        StandardApp = 0,
        Standalone = StandardApp,
        [EnumMember(Value = "bundle")]
        Bundle = 1,
        [EnumMember(Value = "native")]
        Native = 2
    }

    /// <summary>The display texts of an app.</summary>
    [DataContract]
    public class AppResource
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "upgrade_text")]
        public string UpgradeText { get; set; }
    }

    [DataContract(Name = "apps")]
    public class App
    {
        /// <summary>Not sent by the backend in the attributes; callers copy it from the resource id.</summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "type")]
        public AppType Type { get; set; }

        [DataMember(Name = "service")]
        public string Service { get; set; }

        [DataMember(Name = "prototype")]
        public string Prototype { get; set; }

        [DataMember(Name = "license_type")]
        public LicenseType LicenseType { get; set; }

        [DataMember(Name = "is_upgradeable")]
        public bool IsUpgradeable { get; set; }

        [DataMember(Name = "resource")]
        public AppResource Resource { get; set; }
    }

    [DataContract(Name = "licenses")]
    public class License : LicenseBase
    {
    }

    [DataContract(Name = "device-licenses")]
    public class DeviceLicense : LicenseBase
    {
    }

    [DataContract(Name = "payment-urls")]
    public class PaymentUrl
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "operation")]
        public string Operation { get; set; }
    }

    [DataContract(Name = "dashboard-urls")]
    public class DashboardUrl
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
    }

    [DataContract(Name = "spotlight-urls")]
    public class SpotlightUrl
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
    }

    /// <summary>An action the backend announces, for example a login or logout.</summary>
    [DataContract(Name = "actions")]
    public class Actions
    {
        [DataMember(Name = "action_type")]
        public string ActionType { get; set; }

        [DataMember(Name = "custom")]
        public Dictionary<string, string> Custom { get; set; }
    }

    [DataContract]
    public class HardDiskInfo
    {
    }

    [DataContract]
    public class PartitionInfo
    {
    }

    [DataContract]
    public class GraphicCardInfo
    {
    }

    /// <summary>This computer as the backend knows it.</summary>
    [DataContract(Name = "devices")]
    public class Device : ICloneable
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "hardware_id")]
        public string HardwareId { get; set; }

        [DataMember(Name = "agent_language")]
        public string AgentLanguage { get; set; }

        [DataMember(Name = "agent_version")]
        public string AgentVersion { get; set; }

        [DataMember(Name = "download_source")]
        public string DownloadSource { get; set; }

        [DataMember(Name = "os")]
        public string Os { get; set; }

        [DataMember(Name = "os_version")]
        public string OsVersion { get; set; }

        [DataMember(Name = "os_type")]
        public string OsType { get; set; }

        [DataMember(Name = "country")]
        public string Country { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "brand")]
        public string Brand { get; set; }

        [DataMember(Name = "model")]
        public string Model { get; set; }

        [DataMember(Name = "others")]
        public OthersData Others { get; set; }

        /// <summary>A deep copy: changing the copy's Others leaves this device unchanged.</summary>
        public object Clone()
        {
            return JsonConvert.DeserializeObject<Device>(JsonConvert.SerializeObject(this));
        }

        /// <summary>The free-form details of a device.</summary>
        [DataContract]
        public class OthersData
        {
            [DataMember(Name = "os_type")]
            public string OsType { get; set; }

            [DataMember(Name = "screen_resolution")]
            public string ScreenResolution { get; set; }

            [DataMember(Name = "mac_addresses")]
            public List<string> MacAddresses { get; set; }

            [DataMember(Name = "ucrt")]
            public string Ucrt { get; set; }

            [DataMember(Name = "experiment_id")]
            public string ExperimentId { get; set; }

            [DataMember(Name = "experiment_group")]
            public string ExperimentGroup { get; set; }

            [DataMember(Name = "sha2_support")]
            public bool? Sha2Support { get; set; }

            [DataMember(Name = "ncp_enabled")]
            public bool? NcpEnabled { get; set; }

            [DataMember(Name = "browsers")]
            public List<string> Browsers { get; set; }
        }
    }
}
