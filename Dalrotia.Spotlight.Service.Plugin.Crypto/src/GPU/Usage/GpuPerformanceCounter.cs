/*
 * Wraps a system performance counter. Read errors become 0, and after Release has disposed and
 * dropped the counter, reads also return 0.
 */
using System;
using System.Diagnostics;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage
{
    internal class GpuPerformanceCounter : IGpuPerformanceCounter
    {
        private PerformanceCounter _counter;

        internal GpuPerformanceCounter(PerformanceCounter counter)
        {
            _counter = counter;
        }

        public double GetValue()
        {
            return _counter != null ? GetNextValueErrorHandled() : 0;
        }

        public void Release()
        {
            _counter.Dispose();
            _counter = null;
        }

        private double GetNextValueErrorHandled()
        {
            try
            {
                // Any exception thrown by NextValue is swallowed below and read as 0.
                return Convert.ToDouble(_counter.NextValue());
            }
            catch
            {
                return 0;
            }
        }
    }
}
