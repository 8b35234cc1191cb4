/*
 * Runs a periodic working-set trimmer as a managed start/stop service, but only when the benchmark
 * settings enable trimming at the time Start is called. The trimmer is built from a fixed
 * configuration, the shared periodic timer and the disk info backend. Stop and Suspend both stop
 * it and Resume restarts it. All three do nothing when Start never created one.
 */
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Benchmark;
using Dalrotia.Spotlight.Common.Utils.Disk;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IManagedService))]
    public class HostWorkingSetTrimService : IStartStoppable
    {
        /// <summary>
        /// These fixed trim settings are shared by every instance. The two sizes work out as
        /// 25165824 = 24 × 1048576 and 8388608 = 8 × 1048576.
        /// </summary>
        private static readonly WorkingSetConfig Config = new WorkingSetConfig
        {
            RuntimeWorkingSetSizeMax = 25165824,
            RuntimeWorkingSetSizeMin = 8388608,
            RuntimeFlags = 2,
            StartDelay = 315,
            TrimInterval = 90,
            ManualTrimDelay = 0
        };

        private readonly IBenchmarkSettings _benchmarkSettings;
        private readonly IDiskInfoBackend _diskInfoBackend;
        private readonly IPeriodicTimer _timer;

        private WorkingSetTrimmer _trimmer;

        public HostWorkingSetTrimService(IPeriodicTimer timer, IBenchmarkSettings benchmarkSettings, IDiskInfoBackend diskInfoBackend)
        {
            _benchmarkSettings = benchmarkSettings;
            _timer = timer;
            _diskInfoBackend = diskInfoBackend;
        }


        /// <summary>
        /// The enable check runs only here, so a settings change made after Start has no effect
        /// until Start runs again.
        /// </summary>
        public void Start()
        {
            if (_benchmarkSettings.IsWorkingSetTrimEnabled())
            {
                _trimmer = new WorkingSetTrimmer(_timer, _diskInfoBackend, Config);
            }
        }


        public void Stop()
        {
            _trimmer?.Stop();
        }


        public void Suspend()
        {
            _trimmer?.Stop();
        }


        public void Resume()
        {
            // This restarts a trimmer that Suspend stopped, and does nothing when trimming was
            // disabled at Start.
            _trimmer?.Restart();
        }
    }
}
