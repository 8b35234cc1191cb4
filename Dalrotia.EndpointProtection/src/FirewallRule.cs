namespace Dalrotia.EndpointProtection
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Rule as exchanged with the manager. Version is meant to start at -1, but the struct default
    /// is 0, so callers must set -1 explicitly.
    /// </summary>
    [DataContract]
    public struct FirewallRule
    {
        /// <summary>
        /// Any unique identifier is taken from manager rule instance, if not set rule name is used (may be limited in count etc).
        /// </summary>
        [DataMember(Name = "ruleId")]
        public string RuleId { get; set; }

        /// <summary>
        /// For detect foreign data type rules. Initially set to -1.
        /// </summary>
        [DataMember(Name = "version")]
        public Int32 Version { get; set; }

        /// <summary>
        /// Set rule action allow/block.
        /// </summary>
        [DataMember(Name = "action")]
        public RuleAction Action { get; set; }

        /// <summary>
        /// Set rule action type.
        /// </summary>
        [DataMember(Name = "type")]
        public RuleType Type { get; set; }

        /// <summary>
        /// Set rule action description.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// When rule type is file all path here must match, for hash type set Hash for given path..., for all remote rules must not be set.
        /// </summary>
        [DataMember(Name = "path")]
        public string Path { get; set; }

        /// <summary>
        /// Set file hash in SHA256.
        /// </summary>
        [DataMember(Name = "hash")]
        public string Hash { get; set; }

        /// <summary>
        /// Travels as "fileSize". As an Int32 it holds at most 2,147,483,647 bytes, so files of 2
        /// GiB or more do not fit.
        /// </summary>
        [DataMember(Name = "fileSize")]
        public Int32 Size { get; set; }

        /// <summary>
        /// Set file last write time. Needed for reinspection.
        /// </summary>
        [DataMember(Name = "lastWriteTime")]
        public string LastWriteTime { get; set; }

        /// <summary>
        /// If true rule is reinspected when traffic is out of rule limit.
        /// </summary>
        [DataMember(Name = "reinspect")]
        public bool Reinspect { get; set; }

        [DataMember(Name = "applicationCategory")]
        public RuleApplicationCategory ApplicationCategory { get; set; }

        [DataMember(Name = "source")]
        public RuleSource Source { get; set; }

        /// <summary>
        /// AccountSid is a plain string, so the SID format is not checked during serialization.
        /// </summary>
        [DataMember(Name = "accountSid")]
        public string AccountSid { get; set; }

        [DataMember(Name = "trustLevel")]
        public FirewallTrustLevel TrustLevel { get; set; }
    };
}
