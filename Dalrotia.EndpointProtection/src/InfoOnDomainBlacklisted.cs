using System;
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    // Blacklisted domain info object for inspection
    //
    [DataContract]
    public struct InfoOnDomainBlacklisted
    {
        /// <summary>
        /// Domain that is blacklisted or redirected
        /// </summary>
        [DataMember(Name = "domain")]
        public string Domain { get; set; }

        /// <summary>
        /// Application process id
        /// </summary>
        [DataMember(Name = "processId")]
        public Int32 ProcessId { get; set; }

        /// <summary>
        /// Application path
        /// </summary>
        [DataMember(Name = "processPath")]
        public string ProcessPath { get; set; }
    }
}
