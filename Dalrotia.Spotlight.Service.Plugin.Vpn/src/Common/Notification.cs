/*
 * Carries a notification's Id and UniqueId as data-contract members and maps the Id to a trigger
 * name: three known Ids give fixed trigger strings, and any other Id, null included, gives null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.Common
{
    [DataContract]
    class Notification
    {
        [DataMember]
        public string Id
        { get; set; }

        [DataMember]
        public string UniqueId
        { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so it is not serialized; it is recomputed from Id on every
        /// read.
        /// </summary>
        public string TriggerName
        {
            get
            {
                return GetTriggerName();
            }
        }

        private string GetTriggerName()
        {
            switch (Id)
            {
                case "TrafficLimitReached":
                    return "vpn_traffic_limit_reached";
                case "UnsecureWifi":
                    return "vpn_unsafe_wifi_detected";
                case "KillSwitch":
                    return "vpn_killswitch";
                default:
                    return null;
            }
        }
    }
}
