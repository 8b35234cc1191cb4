using System;
using System.Diagnostics;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    /// <summary>
    /// The progress of one scan of the quick check, timed from Start: busy for at least the
    /// configured minimum and for as long as the scan reports busy; the percentage follows the
    /// expected duration up to 99 and is 100 once the scan is no longer busy.
    /// </summary>
    [ExportEx(typeof(IScanProgress))]
    [TransientReuse]
    internal sealed class ScanProgress : IScanProgress
    {
        private readonly Stopwatch _elapsed = new Stopwatch();
        private ScanProgressConfiguration _configuration = new ScanProgressConfiguration();
        private Func<bool> _isBusy = () => false;

        public int Percent
        {
            get
            {
                if (!_elapsed.IsRunning)
                {
                    return 0;
                }

                if (!IsBusy)
                {
                    return 100;
                }

                return _configuration.ExpectedDuration > TimeSpan.Zero
                    ? (int)Math.Min(99, _elapsed.Elapsed.TotalMilliseconds * 100 / _configuration.ExpectedDuration.TotalMilliseconds)
                    : 0;
            }
        }

        public bool IsBusy => _elapsed.IsRunning && (_elapsed.Elapsed < _configuration.MinDuration || _isBusy());

        public void Start(ScanProgressConfiguration configuration, Func<bool> isBusy)
        {
            _configuration = configuration;
            _isBusy = isBusy;
            _elapsed.Restart();
        }
    }
}
