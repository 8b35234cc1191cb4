/*
 * Defines the JSON shape of a telemetry event: an array of records, each carrying its event header
 * plus identity, product and platform sections. Heartbeat records add a heartbeat section with
 * device and license details. Newtonsoft writes each property under the name given in its
 * attribute. Nullable fields marked to ignore nulls are left out of the JSON entirely when they
 * have no value.
 */
using Dalrotia.Spotlight.Common.Utils.Timer;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    [JsonObject]
    internal class BurgerEvent
    {
        /// <summary>
        /// BurgerClient requires every record in this array to share one event type and fails the
        /// send otherwise.
        /// </summary>
        [JsonProperty(PropertyName = "record")]
        public Record[] Records { get; set; }
    }

    [JsonObject]
    internal class Event
    {
        [JsonProperty(PropertyName = "type")]
        public int Type { get; set; }

        [JsonProperty(PropertyName = "subtype")]
        public int SubType { get; set; }

        /// <summary>
        /// Written as Unix milliseconds by the converter instead of as a date string.
        /// </summary>
        [JsonProperty(PropertyName = "time"), JsonConverter(typeof(UnixMillisecondsDateTimeConverter))]
        public System.DateTime TimeStamp { get; set; }
    }

    [JsonObject]
    internal class Heartbeat
    {
        /// <summary>
        /// Left null when there is no device or its id is not numeric; the key is then absent from
        /// the output.
        /// </summary>
        [JsonProperty(PropertyName = "device_id", NullValueHandling = NullValueHandling.Ignore)]
        public long? DeviceId { get; set; }

        [JsonProperty(PropertyName = "hardware_id")]
        public string HardwareId { get; set; }

        [JsonProperty(PropertyName = "licenses")]
        public License[] Licenses { get; set; }
    }

    /// <summary>
    /// Fixes type 166 and subtype 1 in its event header, so any number of heartbeat records can go
    /// into one event and reach the same endpoint.
    /// </summary>
    internal class HeartbeatRecord : Record
    {
        public HeartbeatRecord(System.DateTime timeStamp)
            : base(new Event
            {
                Type = 166,
                SubType = 1,
                TimeStamp = timeStamp
            })
        {
        }

        [JsonProperty(PropertyName = "heartbeat")]
        public Heartbeat Heartbeat { get; set; }
    }

    [JsonObject]
    internal class Identity
    {
        [JsonProperty(PropertyName = "guid")]
        public string Guid { get; set; }

        [JsonProperty(PropertyName = "endpoint_id")]
        public string EndpointId { get; set; }

        [JsonProperty(PropertyName = "fingerprint")]
        public string Fingerprint { get; set; }

        [JsonProperty(PropertyName = "hwid")]
        public string HwId { get; set; }
    }

    [JsonObject]
    internal class License
    {
        [JsonProperty(PropertyName = "license_id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "license_type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "license_app_id")]
        public string AppId { get; set; }

        [JsonProperty(PropertyName = "license_primary")]
        public bool IsPrimary { get; set; }
    }

    [JsonObject]
    internal class Platform
    {
        [JsonProperty(PropertyName = "os")]
        public OperatingSystem OperatingSystemId { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string MajorMinorVersion { get; set; }

        [JsonProperty(PropertyName = "build")]
        public string BuildVersion { get; set; }

        /// <summary>
        /// Update revision and architecture are omitted rather than sent as null when unknown.
        /// </summary>
        [JsonProperty(PropertyName = "ubr", NullValueHandling = NullValueHandling.Ignore)]
        public int? UpdateBuildRevision { get; set; }

        [JsonProperty(PropertyName = "architecture", NullValueHandling = NullValueHandling.Ignore)]
        public Architecture? Architecture { get; set; }
    }

    [JsonObject]
    internal class Product
    {
        [JsonProperty(PropertyName = "lang")]
        public string Language { get; set; }

        /// <summary>
        /// These defaults mean a Product created without the factory still reports this id and the
        /// current product version.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public ProductId Id { get; set; } = ProductId.Dalrotia;

        [JsonProperty(PropertyName = "version_app")]
        public string Version { get; set; } = Common.Utils.ProductDefinitions.Version;
    }

    [JsonObject]
    internal abstract class Record
    {
        /// <summary>
        /// Event has no setter, so the header is fixed at construction and chosen by the subclass.
        /// Identity, product and platform are written as JSON null until they are set.
        /// </summary>
        protected Record(Event @event)
        {
            Event = @event;
        }

        [JsonProperty(PropertyName = "event")]
        public Event Event { get; }

        [JsonProperty(PropertyName = "identity")]
        public Identity Identity { get; set; }

        [JsonProperty(PropertyName = "product")]
        public Product Product { get; set; }

        [JsonProperty(PropertyName = "platform")]
        public Platform Platform { get; set; }
    }
}
