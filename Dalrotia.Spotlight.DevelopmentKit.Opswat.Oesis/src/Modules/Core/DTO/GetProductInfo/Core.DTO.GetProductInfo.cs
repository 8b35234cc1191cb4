/*
 * Data contracts for the product-info call: Input adds a required signature and two optional flags
 * to the base input, and GetProductInfoOutput wraps one ProductInfo, a type shared with the
 * detect-products contracts.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetProductInfo
{
    [DataContract]
    public sealed class GetProductInfoOutput : OutputBase
    {
        [DataMember(Name = "detected_product")]
        public ProductInfo DetectedProduct { get; set; }
    }

    [DataContract]
    public sealed class Input : DefaultInput
    {
        [DataMember(Name = "signature", IsRequired = true)]
        public int Signature { get; set; }
        /// <summary>
        /// Optional on the wire, so an absent key reads back as false, as does the flag below.
        /// </summary>
        [DataMember(Name = "run_detection")]
        public bool RunDetection { get; set; }
        [DataMember(Name = "detect_user_installed_mode")]
        public bool DetectUserInstalledMode { get; set; }
    }
}
