using System;
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Scanner thread pool and queue limits. The struct does no validation, so whoever fills it
    /// must keep ThreadsMinCount no greater than ThreadsMaxCount.
    /// </summary>
    [DataContract]
    public struct AmsiScanner
    {
        /// <summary>
        /// Min number of scanner threads allocated
        /// </summary>
        [DataMember(Name = "threadsMinCount")]
        public UInt64 ThreadsMinCount { get; set; }

        /// <summary>
        /// Max number of scanner threads allocated
        /// </summary>
        [DataMember(Name = "threadsMaxCount")]
        public UInt64 ThreadsMaxCount { get; set; }

        /// <summary>
        /// Timeout used for stopping idle threads
        /// </summary>
        [DataMember(Name = "threadsIdleTtl")]
        public UInt64 ThreadsIdleTtl { get; set; }

        /// <summary>
        /// Maximum size of the scanner queue
        /// </summary>
        [DataMember(Name = "queueMaxSize")]
        public UInt64 QueueMaxSize { get; set; }
    }
}
