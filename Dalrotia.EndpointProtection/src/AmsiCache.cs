using System;
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// AMSI result cache settings, exchanged by DataMember name. Renaming a C# property is
    /// harmless, but changing a Name string breaks the peer. CacheInfected and CacheAdminBlocked
    /// independently decide which verdicts get cached.
    /// </summary>
    [DataContract]
    public struct AmsiCache
    {
        /// <summary>
        /// Max memory space occupied by stored AMSI results
        /// </summary>
        [DataMember(Name = "cacheMaxSize")]
        public UInt64 CacheMaxSize { get; set; }

        /// <summary>
        /// Timeout before AMSI result expiration
        /// </summary>
        [DataMember(Name = "cacheTtl")]
        public UInt64 CacheTtl { get; set; }

        /// <summary>
        /// Cache scan result if the content is tagged as infected
        /// </summary>
        [DataMember(Name = "cacheInfected")]
        public bool CacheInfected { get; set; }

        /// <summary>
        /// Cache scan result if the content is tagged as admin blocked
        /// </summary>
        [DataMember(Name = "cacheAdminBlocked")]
        public bool CacheAdminBlocked { get; set; }

        /// <summary>
        /// Enable filter refresh
        /// </summary>
        [DataMember(Name = "filtersEnabled")]
        public bool FiltersEnabled { get; set; }
    }
}
