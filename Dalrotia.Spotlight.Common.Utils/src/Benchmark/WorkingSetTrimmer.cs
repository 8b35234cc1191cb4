using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Disk;

namespace Dalrotia.Spotlight.Common.Utils.Benchmark
{
    /// <summary>
    /// Holds this process's working set within the configured limits: first after StartDelay, then
    /// every TrimInterval. Pages trimmed away go to the page file, so it trims only while every page
    /// file lies on an SSD, where reading them back is cheap.
    /// </summary>
    public sealed class WorkingSetTrimmer
    {
        private readonly IPeriodicTimer _timer;
        private readonly WorkingSetConfig _config;
        private readonly bool _pageFilesOnSsd;
        private bool _waitingForFirstTrim;

        public WorkingSetTrimmer(IPeriodicTimer timer, IDiskInfoBackend diskInfoBackend, WorkingSetConfig config)
        {
            _timer = timer;
            _config = config;

            var pageFileDrives = diskInfoBackend.SelectPageFileDrives().ToList();
            _pageFilesOnSsd = pageFileDrives.Any() && pageFileDrives.All(diskInfoBackend.IsSsd);

            _timer.Elapsed += OnElapsed;
            Restart();
        }

        public void Stop()
        {
            if (_timer.IsRunning)
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// Starts over with the StartDelay wait.
        /// </summary>
        public void Restart()
        {
            Stop();
            _waitingForFirstTrim = true;
            _timer.Start(TimeSpan.FromSeconds(_config.StartDelay));
        }

        /// <summary>
        /// Trims at once, outside the schedule, on the same page file condition.
        /// </summary>
        public void ManualTrim()
        {
            if (_pageFilesOnSsd)
            {
                Trim();
            }
        }

        private void OnElapsed(object sender, EventArgs e)
        {
            if (_waitingForFirstTrim)
            {
                _waitingForFirstTrim = false;
                Stop();
                _timer.Start(TimeSpan.FromSeconds(_config.TrimInterval));
            }

            if (_pageFilesOnSsd)
            {
                Trim();
            }
        }

        private void Trim()
        {
            using (var process = Process.GetCurrentProcess())
            {
                if (!NativeMethods.SetProcessWorkingSetSizeEx(process.Handle, new IntPtr(_config.RuntimeWorkingSetSizeMin),
                        new IntPtr(_config.RuntimeWorkingSetSizeMax), _config.RuntimeFlags))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool SetProcessWorkingSetSizeEx(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize, uint flags);
        }
    }
}
