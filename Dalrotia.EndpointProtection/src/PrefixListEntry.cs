namespace Dalrotia.EndpointProtection
{
    using System.ComponentModel;
    using System.Runtime.Serialization;

    // IP/prefix object that provides prefix name and info for user
    //
    [DataContract]
    public struct PrefixListEntry
    {
        /// <summary>
        /// The IPv4/6 prefix in string form ("IP_address/subnet_mask")
        /// </summary>
        [DataMember(Name = "prefix")]
        public string Prefix { get; set; }

        /// <summary>
        /// The detailed description of the IP prefix
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// The short name/summary of the IP prefix
        /// </summary>
        [DataMember(Name = "shortDescription")]
        public string ShortDescription { get; set; }

        /// <summary>
        /// Is the entry inserted into the prefix list
        /// </summary>
        [DataMember(Name = "isActive")]
        public bool IsActive { get; set; }
    };
}
