/*
 * Holds the "params" object of the deviceUninstall JSON-RPC request. It is immutable and
 * serialized through DataContract member names.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Devices
{
    [DataContract]
    public class UnregisterDeviceParams
    {
        public UnregisterDeviceParams(string deviceId, string partnerId, string token)
        {
            DeviceId = deviceId;
            PartnerId = partnerId;
            // An empty token is normalized to null, so "" and null are sent the same way.
            Token = string.IsNullOrEmpty(token) ? null : token;
        }

        [DataMember(Name = "deviceId")]
        public string DeviceId { get; }

        [DataMember(Name = "partnerId")]
        public string PartnerId { get; }

        [DataMember(Name = "token")]
        public string Token { get; }
    }
}
