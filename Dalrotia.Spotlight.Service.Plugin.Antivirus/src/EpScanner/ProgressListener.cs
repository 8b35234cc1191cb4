/*
 * Turns scanner API events into an observable progress feed. File results update the clean,
 * infected and total counters. The announced total sets the denominator, and the ratio is pushed
 * into a real-progress subject. A timer-driven fake progress that climbs toward one is blended in,
 * so the number moves even before the total is known. The blend is joined with the current file
 * name and a snapshot of the counters, then sampled every 200 ms on the injected scheduler.
 * Dispose detaches the API handlers.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using DryIocAttributes;
using Serilog;
using IScannerApi = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.IScannerApi;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    [ExportEx(typeof(IProgressListener)), TransientReuse]
    internal class ProgressListener : IProgressListener
    {
        /// <summary>
        /// Observable.Interval is cold, so each subscriber to Feed gets its own fake-progress timer
        /// starting from zero.
        /// </summary>
        public IObservable<ScanProgressDto> Feed { get; private set; }

        private readonly ILogger _logger = LoggerFactory.GetLogger<ProgressListener>(Component.PluginAntivirus);

        private long _toBeScanned;
        private long _infected;
        private long _clean;
        private long _totalScanned;
        /// <summary>
        /// The scanned count at the moment the total became known. Files counted before then are
        /// left out of the ratio.
        /// </summary>
        private long _scannedBeforeTotalNumberIsKnown;

        /// <summary>
        /// Upper bound of the fake share: with real progress at 0 the blend never exceeds 0.3.
        /// </summary>
        private readonly float _maxFakeProgress = 0.3f;
        private readonly float _fakeProgressCoeffAcc = 0.02f;

        private readonly TimeSpan _fakeProgressInterval = TimeSpan.FromMilliseconds(250);
        private readonly TimeSpan _throttledEventsInterval = TimeSpan.FromMilliseconds(200);

        private readonly BehaviorSubject<float> _realProgress = new BehaviorSubject<float>(0f);
        private readonly BehaviorSubject<string> _currentFile = new BehaviorSubject<string>(string.Empty);

        private readonly IScannerApi _scannerApi;
        private readonly IScheduler _scheduler;

        public ProgressListener(IScannerApi scannerApi, IScheduler scheduler)
        {
            _scannerApi = scannerApi;
            _scheduler = scheduler;

            _scannerApi.CurrentScannedFileChanged += Scanner_CurrentScannedFileChanged;
            _scannerApi.FileScanFinished += OnFileScanFinished;
            _scannerApi.TotalAmountOfFilesToBeScannedCalculated += OnTotalAmountOfFilesToBeScannedCalculated;
            InitProgressSequences();
        }

        public void Dispose()
        {
            _scannerApi.CurrentScannedFileChanged -= Scanner_CurrentScannedFileChanged;
            _scannerApi.FileScanFinished -= OnFileScanFinished;
            _scannerApi.TotalAmountOfFilesToBeScannedCalculated -= OnTotalAmountOfFilesToBeScannedCalculated;
        }

        private void InitProgressSequences()
        {
            // fake progress is always going up in the range [0; 1]
            // asymptotically approaching 1
            var fakeProgress = Observable.Interval(_fakeProgressInterval, _scheduler)
                .Select(x => 1f - 1f / (x * _fakeProgressCoeffAcc + 1))
                .StartWith(0);

            // the percentage representing the actual scan progress
            // it may start small and then suddenly jump
            // because the total number of files to be scanned in unknown in the beginning
            var probagatedRealProgress = _realProgress;

            // merge real progress and smoothed fake progress into one readabe numer
            var combinedProgress = Observable.CombineLatest(fakeProgress, probagatedRealProgress, (x, y) =>
            {
                x = x <= 1 ? x : 1;
                // The result is real progress plus a fake-driven share of the remaining gap, y +
                // 0.3x(1 - y). With y = 0.5 and x = 0.5: 0.5 + 0.15 - 0.075 = 0.575. When y = 1
                // the result is 1 whatever x is.
                return y + _maxFakeProgress * x - (_maxFakeProgress * x * y);
            });

            _logger.Information("Subscribing to scan events. Event throttling interval: {Thottle}", _throttledEventsInterval);
            // Sample passes on only the latest value in each 200 ms window and emits nothing for
            // windows without a new value.
            Feed = combinedProgress.CombineLatest(_currentFile, (progress, fileName) =>
            {
                // Counters are read when the value is built, not taken from the event that
                // triggered it.
                var info = new ScanProgressDto
                {
                    Progress = progress,
                    CurrentFileName = fileName,
                    TotalToBeScanned = Interlocked.Read(ref _toBeScanned),
                    TotalScanned = Interlocked.Read(ref _totalScanned),
                    Infected = Interlocked.Read(ref _infected),
                    Clean = Interlocked.Read(ref _clean)
                };

                return info;
            })
            .Sample(_throttledEventsInterval, _scheduler)
            .Do(x => _logger.Verbose("ScanProgress: {@ScanProgress}", x)); // we log progress changes in the same place in which we sample
        }

        private void Scanner_CurrentScannedFileChanged(object sender, string e)
        {
            _currentFile.OnNext(e);
        }

        private void OnTotalAmountOfFilesToBeScannedCalculated(object sender, ulong e)
        {
            _logger.Information("Total amount of files to be scanned : {Count}.", e);

            // A repeated announcement overwrites the total.
            Interlocked.Exchange(ref _toBeScanned, (long)e);

            // read-then-compareandswap one-time method

            // read currently scanned files amount
            var scannedSoFar = Interlocked.Read(ref _totalScanned);

            // set it as initial value of files scanned before total count is unknown
            Interlocked.CompareExchange(ref _scannedBeforeTotalNumberIsKnown, scannedSoFar, 0);

            NotifyAboutRealProgress();
        }

        private void OnFileScanFinished(object sender, FileItem e)
        {
            switch (e.ScanResult)
            {
                case FileScanResult.CLEAN:
                // Files with this result count as clean.
                case FileScanResult.CLEAN_MALWARECOOKIE:
                    Interlocked.Increment(ref _clean);
                    Interlocked.Increment(ref _totalScanned);
                    break;
                case FileScanResult.INFECTED:
                    Interlocked.Increment(ref _infected);
                    Interlocked.Increment(ref _totalScanned);
                    break;
                case FileScanResult.SKIPPED:
                    // do not increment, skipped files are not included in amount of files to be scanned
                    break;
                default:
                    // Unknown results are logged but not counted; progress is still recomputed
                    // below.
                    _logger.Error("Unknown file scan result: {FileScanResult}", e.ScanResult);
                    break;
            }

            NotifyAboutRealProgress();
        }

        private void NotifyAboutRealProgress()
        {
            var toBeScanned = Interlocked.Read(ref _toBeScanned);
            var beenScanned = Interlocked.Read(ref _totalScanned);

            // Nothing is published until a total is known, so real progress stays at 0 and only
            // the fake part moves the feed.
            if (toBeScanned != 0)
            {
                var scannedBeforeTotalNumberIsKnown = Interlocked.Read(ref _scannedBeforeTotalNumberIsKnown);

                float progress = 0f;

                // if scanning of the unknown amount of files has finished - the progress should still reach 100%
                // though the information given by this implementation may not be 100% accurate
                if (toBeScanned == scannedBeforeTotalNumberIsKnown)
                {
                    // Covers the case where every announced file was counted before the
                    // announcement, which would otherwise divide by zero.
                    progress = 1;
                }
                else
                {
                    // With a total of 1000 announced after 100 files, 550 scanned gives (550 -
                    // 100) / (1000 - 100) = 0.5.
                    progress = (float) (beenScanned - scannedBeforeTotalNumberIsKnown) / (toBeScanned - scannedBeforeTotalNumberIsKnown);
                }

                _realProgress.OnNext(progress);
            }
        }
    }
}
