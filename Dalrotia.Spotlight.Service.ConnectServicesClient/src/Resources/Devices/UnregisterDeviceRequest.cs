/*
 * Holds the JSON-RPC 2.0 envelope for the backend "deviceUninstall" call. It has a fixed version
 * and method, generated parameters, and a random request id.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Devices
{
    [DataContract]
    public class UnregisterDeviceRequest
    {
        [DataMember(Name = "jsonrpc")]
        public string JsonRpc { get; } = "2.0";

        [DataMember(Name = "method")]
        public string Method { get; } = "deviceUninstall";

        public UnregisterDeviceRequest(string deviceId, string partnerId, string token)
        {
            // Params is built once from the arguments, and its empty-token rule applies here.
            Params = new UnregisterDeviceParams(deviceId, partnerId, token);
        }

        /// <summary>
        /// Computed on each read with a fresh Random, so two reads can differ. Next(1, 100_000)
        /// returns a value from 1 to 99999, because the upper bound is exclusive.
        /// </summary>
        [DataMember(Name = "id")]
        public int Id => new Random().Next(1, 100_000);

        [DataMember(Name = "params")]
        public UnregisterDeviceParams Params { get; }
    }
}
