/*
 * Describes the JSON accepted by displayAlert; the handler deserializes it only to reject
 * malformed input and forwards the raw text unchanged. Width and height must be integers, so a
 * value like "wide" yields InputArgsInBadFormat.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Alert
{
    public class DisplayAlertInput
    {
        private const AlertWindowStyle DefaultWindowStyle = AlertWindowStyle.AlwaysOnTop;

        /// <summary>
        /// Message to be opened
        /// </summary>
        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        [JsonProperty("position")]
        public string Position { get; set; }

        [JsonProperty("width")]
        public int Width { get; set; }

        [JsonProperty("height")]
        public int Height { get; set; }

        [JsonProperty("vibration")]
        public string Vibration { get; set; }

        [JsonProperty("telemetry")]
        public JObject Telemetry { get; set; }

        /// <summary>
        /// When windowStyle is missing, Populate with the DefaultValue attribute and the
        /// initializer both give AlwaysOnTop; an explicit value overrides it.
        /// </summary>
        [JsonProperty("windowStyle", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(DefaultWindowStyle)]
        public AlertWindowStyle AlertWindowStyle { get; set; } = DefaultWindowStyle;

        public static readonly string ApiName = "displayAlert";
        /// <summary>
        /// Position codes; Position is a plain string and deserialization does not check it against
        /// these.
        /// </summary>
        public static readonly string PositionCenter = "CTR";
        public static readonly string PositionTopLeft = "TL";
        public static readonly string PositionTopRight = "TR";
        public static readonly string PositionBottomLeft = "BL";
        public static readonly string PositionBottomRight = "BR";

    }
}
