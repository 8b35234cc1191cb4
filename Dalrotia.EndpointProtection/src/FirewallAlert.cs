namespace Dalrotia.EndpointProtection
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Firewall inspection request. InspectId is echoed back in InspectAnswer.InspectId, and that
    /// number alone pairs alert and answer, so both must stay Int32. ParentPid, Size and
    /// LastWriteTime travel as strings while Pid is an Int32, so the peer must send each in that
    /// JSON type. Path and ParentPath carry no LongPathPrefixConverter, unlike the AMSI path
    /// fields, so they serialize unchanged. RuleId may be an empty string, so it cannot serve as a
    /// key. When there is no file inspect type, Pid and Path may be left unset and then read as 0
    /// and null.
    /// </summary>
    [DataContract]
    public struct FirewallAlert
    {
        /// <summary>
        /// Any unique identifier is taken from manager instance. Use only when paired with InspectAnswer object
        /// </summary>
        [DataMember(Name = "inspectId")]
        public Int32 InspectId { get; set; }

        /// <summary>
        /// Inspect type determines types of available results. If implementation can decide by own rules choose appropriate type. Use smallest available collection (for less traffic)
        /// </summary>
        [DataMember(Name = "inspectType")]
        public FirewallInspectType InspectType { get; set; }

        /// <summary>
        /// Rule identifier that is emitted when rule is matched - can be empty string depending on implementation
        /// </summary>
        [DataMember(Name = "ruleId")]
        public string RuleId { get; set; }

        /// <summary>
        /// Decision source name (PC Security Suite/Firewall ...)
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Optionally same as name
        /// </summary>
        [DataMember(Name = "productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// Company that produce it
        /// </summary>
        [DataMember(Name = "company")]
        public string Company { get; set; }

        /// <summary>
        /// Name file version (for VS 2022 manual filled fields)
        /// </summary>
        [DataMember(Name = "version")]
        public string Version { get; set; }

        /// <summary>
        /// Name file version (for VS 2022 manual filled fields)
        /// </summary>
        [DataMember(Name = "productVersion")]
        public string ProductVersion { get; set; }

        /// <summary>
        /// Copyright as defined in file properties (for VS 2022 manual filled fields)
        /// </summary>
        [DataMember(Name = "copyright")]
        public string Copyright { get; set; }

        /// <summary>
        /// File description as defined in file properties (for VS 2022 manual filled fields)
        /// </summary>
        [DataMember(Name = "comments")]
        public string Comments { get; set; }

        /// <summary>
        /// Process path - could be not set if we don't have inspect type file
        /// </summary>
        [DataMember(Name = "path")]
        public string Path { get; set; }

        /// <summary>
        /// Fill LastWriteTime when possible
        /// </summary>
        [DataMember(Name = "lastWriteTime")]
        public string LastWriteTime { get; set; }

        /// <summary>
        /// Process id - could be not set if we don't have inspect type file
        /// </summary>
        [DataMember(Name = "pid")]
        public Int32 Pid { get; set; }

        /// <summary>
        /// Optionally command line with which the application is launched (for more details set)
        /// </summary>
        [DataMember(Name = "commandLine")]
        public string CommandLine { get; set; }

        /// <summary>
        /// Optionally parent PID
        /// </summary>
        [DataMember(Name = "parentPid")]
        public string ParentPid { get; set; }

        /// <summary>
        /// Optionally parent process path
        /// </summary>
        [DataMember(Name = "parentPath")]
        public string ParentPath { get; set; }

        /// <summary>
        /// Optionally calculate SHA256 hash code
        /// </summary>
        [DataMember(Name = "sha256")]
        public string Sha256 { get; set; }

        /// <summary>
        /// Optionally pass file size that is used for inspection
        /// </summary>
        [DataMember(Name = "size")]
        public string Size { get; set; }

        /// <summary>
        /// Optionally pass file digital signature info
        /// </summary>
        [DataMember(Name = "digitalSignatures")]
        public string DigitalSignatures { get; set; }
    };
}
