/*
 * Serializable description of a USB volume whose JSON form must contain every property; only the
 * serial number must also be non-null.
 */
using Newtonsoft.Json;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    [Serializable]
    [JsonObject(ItemRequired = Required.Always)]
    public class UsbDevice
    {
        /// <summary>
        /// AllowNull overrides the class-wide rule only in letting the value be null; the property
        /// itself must still be present in the JSON.
        /// </summary>
        [JsonProperty(Required = Required.AllowNull)]
        public string RootPath { get; set; }
        [JsonProperty(Required = Required.AllowNull)]
        public string VolumeName { get; set; }
        [JsonProperty(Required = Required.AllowNull)]
        public string FileSystem { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// E.g. volume "DATA" at root "E:\" prints "DATA (E:\)".
        /// </summary>
        public override string ToString()
        {
            return $"{VolumeName} ({RootPath})";
        }
    }
}
