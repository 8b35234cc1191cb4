/*
 * Describes the JSON accepted by initializeAlert; the handler deserializes it only to check the
 * format, then forwards the raw text. Width and height are strings here, unlike the integer fields
 * of displayAlert, and the position constants are not enforced during deserialization.
 */
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Alert
{
    public class InitializeAlertInput
    {
        /// <summary>
        /// Message id
        /// </summary>
        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        [JsonProperty("position")]
        public string Position { get; set; }

        [JsonProperty("width")]
        public string Width { get; set; }

        [JsonProperty("height")]
        public string Height { get; set; }

        public static readonly string ApiName = "initializeAlert";
        public static readonly string PositionCenter = "CTR";
        public static readonly string PositionTopLeft = "TL";
        public static readonly string PositionTopRight = "TR";
        public static readonly string PositionBottomLeft = "BL";
        public static readonly string PositionBottomRight = "BR";
    }
}
