/*
 * Request body for the update bridge, serialized by data contract with the member names "method",
 * "ApiVersion" and "params". All three members are required. The KnownType entries let the
 * subclasses of CommandParams be serialized through the base-typed property.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    [DataContract]
    [KnownType(typeof(CommandParams))]
    [KnownType(typeof(SpotlightCommandParams))]
    [KnownType(typeof(BootstrapperCommandParams))]
    public class UpdateBridgeCommand
    {
        [DataMember(Name = "method", IsRequired = true)]
        public string Method { get; set; }

        [DataMember(Name = "ApiVersion", IsRequired = true)]
        public int ApiVersion { get; set; }

        /// <summary>
        /// The declared type is the base class; the values are the subclasses listed in the
        /// KnownType attributes.
        /// </summary>
        [DataMember(Name = "params", IsRequired = true)]
        public CommandParams CommandParams { get; set; }
    }
}
