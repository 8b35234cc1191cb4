using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    // A mirror instance from C++ used for transmitting archive scanner properties
    //
    [DataContract]
    public struct ArchivesSettings
    {
        /// <summary>
        /// Enable scanning of archives during on-demand (manual) scan
        /// </summary>
        [DataMember(Name = "scanArchives")]
        public bool IsArchiveScanEnabled { get; set; }

        /// <summary>
        /// Max archive size
        /// </summary>
        [DataMember(Name = "archiveMaxSize")]
        public UInt64 ArchiveMaxSize { get; set; }

        /// <summary>
        /// Max archive total size
        /// </summary>
        [DataMember(Name = "archiveTotalMaxSize")]
        public UInt64 ArchiveTotalMaxSize { get; set; }

        /// <summary>
        /// Max archive recursion depth
        /// </summary>
        [DataMember(Name = "archiveMaxRecursion")]
        public UInt32 ArchiveMaxRecursion { get; set; }

        /// <summary>
        /// Max archive compression ratio
        /// </summary>
        [DataMember(Name = "archiveMaxRatio")]
        public UInt32 ArchiveMaxRatio { get; set; }

        /// <summary>
        /// Max archive file count
        /// </summary>
        [DataMember(Name = "archiveMaxCount")]
        public UInt64 ArchiveMaxCount { get; set; }
    }
}
