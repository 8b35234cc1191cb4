using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Benchmark;
using Dalrotia.Spotlight.Common.Utils.Disk;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    /// <summary>
    /// Keeps the UI's working set within the limits the service keeps its own in: trimmed on a
    /// schedule once started, and at once whenever a view asks (a page hidden or shown). Nothing is
    /// trimmed while the benchmark setting turns trimming off.
    /// </summary>
    [ExportEx(typeof(IClientWorkingSetTrimService))]
    public class ClientWorkingSetTrimService : IClientWorkingSetTrimService
    {
        private static readonly WorkingSetConfig Config = new WorkingSetConfig
        {
            RuntimeWorkingSetSizeMax = 25165824,
            RuntimeWorkingSetSizeMin = 8388608,
            RuntimeFlags = 2,
            StartDelay = 315,
            TrimInterval = 90,
            ManualTrimDelay = 0
        };

        private readonly IPeriodicTimer _timer;
        private readonly IBenchmarkSettings _benchmarkSettings;
        private readonly IDiskInfoBackend _diskInfoBackend;

        private WorkingSetTrimmer _trimmer;

        public ClientWorkingSetTrimService(IPeriodicTimer timer, IBenchmarkSettings benchmarkSettings, IDiskInfoBackend diskInfoBackend)
        {
            _timer = timer;
            _benchmarkSettings = benchmarkSettings;
            _diskInfoBackend = diskInfoBackend;
        }

        public void Start()
        {
            if (_benchmarkSettings.IsWorkingSetTrimEnabled())
            {
                _trimmer = new WorkingSetTrimmer(_timer, _diskInfoBackend, Config);
            }
        }

        /// <summary>
        /// Does nothing before Start, or when trimming is off.
        /// </summary>
        public void ManualTrim()
        {
            _trimmer?.ManualTrim();
        }
    }
}
