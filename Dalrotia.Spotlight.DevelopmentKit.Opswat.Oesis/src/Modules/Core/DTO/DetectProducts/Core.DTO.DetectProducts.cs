using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts
{
    /// <summary>
    /// Categories a detected product belongs to.
    /// </summary>
    public enum Category
    {
        PatchMgmt
    }

    /// <summary>
    /// The products the SDK found on the machine.
    /// </summary>
    [DataContract]
    public sealed class DetectProductsOutput : OutputBase
    {
        [DataMember(Name = "detected_products")]
        public ProductInfo[] DetectedProducts { get; set; }
    }

    /// <summary>
    /// One detected product; its signature is the id every other call takes.
    /// </summary>
    [DataContract]
    public sealed class ProductInfo
    {
        [DataMember(Name = "signature")]
        public int Signature { get; set; }

        [DataMember(Name = "sig_name")]
        public string SignatureName { get; set; }

        [DataMember(Name = "product")]
        public ProductDetails Product { get; set; }

        [DataMember(Name = "vendor")]
        public VendorDetails Vendor { get; set; }

        /// <summary>
        /// Null when the reply leaves out the installation scope.
        /// </summary>
        [DataMember(Name = "installed_for_all_users")]
        public bool? InstalledForAllUsers { get; set; }

        [DataMember(Name = "categories")]
        public Category[] Categories { get; set; }
    }

    [DataContract]
    public sealed class ProductDetails
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }

    [DataContract]
    public sealed class VendorDetails
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
