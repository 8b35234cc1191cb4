using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// <para>
    /// Information about a detected threat.
    /// </para>
    /// <para>
    /// If isEssentialRemediation is true, EPP should send
    /// the alert for the malware removal module. After the
    /// remediation it will be called a second time with the
    /// remaining part of the alert.
    /// </para>
    /// </summary>
    [DataContract]
    public struct AmsiAlert
    {
        // *** Alert-level information

        /// <summary>
        /// Alert timestamp (UTC)
        /// </summary>
        /// <summary>
        /// ISO timestamp
        /// </summary>
        [DataMember(Name = "timestamp")]
        public string timestamp { get; set; }

        /// <summary>
        /// AMSI result
        /// </summary>
        [DataMember(Name = "amsiResult")]
        public UInt64 amsiResult { get; set; }

        /// <summary>
        /// The result of the remediation (deletion or repair)
        /// attempted by the product.
        /// </summary>
        /// <summary>
        /// Filled in a second time if the remediation was
        /// successful.
        /// </summary>
        [DataMember(Name = "remediateResult")]
        public AmsiRemediateResult remediateResult { get; set; }

        /// <summary>
        /// Detection engine used to detect this malware
        /// </summary>
        /// <summary>
        /// E.g.: "C", "SAPISCAN", "TIM"
        /// </summary>
        [DataMember(Name = "detectEngine")]
        public string detectEngine { get; set; }

        /// <summary>
        /// Detection rule used to detect this malware
        /// </summary>
        [DataMember(Name = "detectRule")]
        public string detectRule { get; set; }

        /// <summary>
        /// Malware names
        /// </summary>
        /// <summary>
        /// System malware names present at the time of her
        /// detection.
        ///
        /// - The first, primary malware in the list is the one
        /// which caused the alert if "category" is not "No Virus"
        /// or empty.
        ///
        /// - Other malwares may follow if the user has an
        /// option set for this. Can be empty.
        /// </summary>
        [DataMember(Name = "malwareNames")]
        public List<string> malwareNames { get; set; }

        // *** Data information

        /// <summary>
        /// The hash of this malware
        /// </summary>
        /// <summary>
        /// MD5 of the file executing the scan, potentially
        /// "unknown" or "unknown (file too large)"
        /// </summary>
        [DataMember(Name = "dataHash")]
        public string dataHash { get; set; }

        /// <summary>
        /// Size of the total buffer that was passed to the
        /// AMSI API, if available, or 0 if not.
        /// </summary>
        [DataMember(Name = "dataSize")]
        public UInt64 dataSize { get; set; }

        /// <summary>
        /// Dump of the buffer that was passed to the AMSI API,
        /// or empty if not dumped, or if the dump failed.
        /// </summary>
        [JsonConverter(typeof(LongPathPrefixConverter))]
        [DataMember(Name = "dataFile")]
        public string dataFile { get; set; }

        /// <summary>
        /// Unconfirmed type of the dump content or empty if
        /// unknown.
        /// </summary>
        [DataMember(Name = "dataUnconfirmedType")]
        public string dataUnconfirmedType { get; set; }

        /// <summary>
        /// The dump is in UTF8 format
        /// </summary>
        [DataMember(Name = "dataIsUtf8")]
        public bool dataIsUtf8 { get; set; }

        /// <summary>
        /// The dump is in UTF16 format
        /// </summary>
        [DataMember(Name = "dataIsUtf16")]
        public bool dataIsUtf16 { get; set; }

        // *** Additional information present when
        // amsiRequested is "AMSI/Session" or "AMSI/Content"

        /// <summary>
        /// The AMSI session identifier
        /// </summary>
        /// <summary>
        /// Obfuscated ID
        /// </summary>
        [DataMember(Name = "amsiSessionId")]
        public UInt64 amsiSessionId { get; set; }

        /// <summary>
        /// Name of the application submitting content to AMSI
        /// </summary>
        /// <summary>
        /// E.g.: "MsIs"
        /// </summary>
        [DataMember(Name = "amsiAppName")]
        public string amsiAppName { get; set; }

        /// <summary>
        /// Name of the file or resource evaluated
        /// </summary>
        /// <summary>
        /// E.g.: "File"
        /// </summary>
        [DataMember(Name = "amsiContentName")]
        public string amsiContentName { get; set; }

        // *** Additional information present when
        // amsiRequested is "AMSI/System"

        /// <summary>
        /// The PID of the process triggering detection,
        /// or 0 if not available.
        /// </summary>
        /// <summary>
        /// May be missing if the buffer is not
        /// linked to an executing process.
        /// </summary>
        [DataMember(Name = "processPid")]
        public UInt32 processPid { get; set; }

        /// <summary>
        /// Path to the executable file, or empty if not available
        /// </summary>
        /// <summary>
        /// May be missing if the buffer is not
        /// linked to an executing process,
        /// e.g.: Reflective loader.
        /// </summary>
        [JsonConverter(typeof(LongPathPrefixConverter))]
        [DataMember(Name = "processPath")]
        public string processPath { get; set; }

        /// <summary>
        /// Hash of the executable triggering the detection
        /// </summary>
        /// <summary>
        /// Potentially "unknown" or "unknown (file too large)"
        /// </summary>
        [DataMember(Name = "processHash")]
        public string processHash { get; set; }

        /// <summary>
        /// Executable command line, or empty if not available
        /// </summary>
        [DataMember(Name = "processCommandLine")]
        public string processCommandLine { get; set; }

        /// <summary>
        /// The process or command line originates from an internal application
        /// </summary>
        [DataMember(Name = "processCI")]
        public bool processCI { get; set; }

        /// <summary>
        /// The PID of the parent of the process triggering detection,
        /// or 0 if not available.
        /// </summary>
        [DataMember(Name = "parentPid")]
        public UInt32 parentPid { get; set; }

        /// <summary>
        /// Path to the executable of the parent process triggering detection,
        /// or empty if not available
        /// </summary>
        [JsonConverter(typeof(LongPathPrefixConverter))]
        [DataMember(Name = "parentPath")]
        public string parentPath { get; set; }

        /// <summary>
        /// Hash of the executable of the parent process triggering the detection
        /// </summary>
        /// <summary>
        /// Potentially "unknown" or "unknown (file too large)"
        /// </summary>
        [DataMember(Name = "parentHash")]
        public string parentHash { get; set; }

        /// <summary>
        /// Parent executable command line, or empty if not available
        /// </summary>
        [DataMember(Name = "parentCommandLine")]
        public string parentCommandLine { get; set; }

        /// <summary>
        /// The parent process or command line originates from an internal application
        /// </summary>
        [DataMember(Name = "parentCI")]
        public bool parentCI { get; set; }

        /// <summary>
        /// Information about the trigger of the detection.
        ///
        /// * "amsiRequested" value for an
        /// AMSI alert (System/Content/Session)
        ///
        /// * empty for a Heuristics alert
        /// </summary>
        [DataMember(Name = "triggerInfo")]
        public string TriggerInfo { get; set; }
    }
}
