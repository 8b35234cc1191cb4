namespace Dalrotia.Spotlight.Common.Utils.Benchmark
{
    /// <summary>
    /// Sizes are in bytes, delays and intervals in seconds; RuntimeFlags are the
    /// SetProcessWorkingSetSizeEx QUOTA_LIMITS_HARDWS_* flags.
    /// </summary>
    public class WorkingSetConfig
    {
        public long RuntimeWorkingSetSizeMax { get; set; }

        public long RuntimeWorkingSetSizeMin { get; set; }

        public uint RuntimeFlags { get; set; }

        /// <summary>
        /// Wait before the first trim.
        /// </summary>
        public int StartDelay { get; set; }

        /// <summary>
        /// Wait between later trims.
        /// </summary>
        public int TrimInterval { get; set; }

        public int ManualTrimDelay { get; set; }
    }
}
