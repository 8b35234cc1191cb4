/*
 * Builds a UI-thread progress stream for a scan by merging a timed fake progress with the
 * service's real scan progress and scan state. Start and Stop push into a subject. While started,
 * Progress emits (percentage, state) pairs whose percentage is the higher of two rising sources.
 * Stop switches to an empty stream, which disposes the inner subscription and so stops the fake
 * progress.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DryIocAttributes;
using JetBrains.Annotations;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Utils.Progress;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services
{
    [UsedImplicitly]
    [ExportEx(typeof(IProgressReporter))]
    internal class ProgressReporter : IProgressReporter
    {
        /// <summary>
        /// The fake source climbs to at most 20 over 40 seconds, so above 20 only real progress
        /// moves the value.
        /// </summary>
        private const int MaxFakeProgressValue = 20;

        /// <summary>
        /// A plain subject keeps no value, so a subscriber that joins after Start() gets nothing
        /// until the next Start().
        /// </summary>
        private readonly ISubject<bool> _isStarted = new Subject<bool>();

        public ProgressReporter(
            ISoftwareUpdaterServiceClient softwareUpdaterService,
            IFakeProgress fakeProgress,
            [ImportEx("UiScheduler")]
            IScheduler uiScheduler)
        {
            var scanStateObservable = Observable
                .FromEventPattern<Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.SoftwareUpdaterScanStateChangedArgs>(softwareUpdaterService, nameof(softwareUpdaterService.ScanStateChanged))
                .Select(evt => evt.EventArgs.NewState)
                .DistinctUntilChanged()
                .StartWith(ScanState.Done);

            var fakeObservable = Observable
                .FromEventPattern<double>(
                    ev => SubscribeAndStart(fakeProgress, ev),
                    ev => StopAndUnsubscribe(fakeProgress, ev))
                .Select(evt => (int)evt.EventArgs)
                .StartWith(0).Scan(0, Math.Max);

            var realObservable = Observable
                .FromEventPattern<Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.SoftwareUpdaterProgressChangedArgs>(softwareUpdaterService, nameof(softwareUpdaterService.ScanProgressChanged))
                .Select(evt => evt.EventArgs.Progress)
                .StartWith(0).Scan(0, Math.Max);

            Progress = _isStarted
                .DistinctUntilChanged()
                .Select(
                    isStarted => isStarted ?
                        fakeObservable.CombineLatest(realObservable, Math.Max).CombineLatest(scanStateObservable, (progress, state) => (progress, state)).DistinctUntilChanged() :
                        Observable.Empty<(int, ScanState)>())
                .Switch()
                .ObserveOn(uiScheduler);
        }

        public IObservable<(int percentage, ScanState scanState)> Progress { get; }

        public void Start()
        {
            _isStarted.OnNext(true);
        }

        public void Stop()
        {
            _isStarted.OnNext(false);
        }

        private static void SubscribeAndStart(IFakeProgress fakeProgress, EventHandler<double> handler)
        {
            fakeProgress.Changed += handler;
            fakeProgress.Start(
                new FakeProgressOptions
                {
                    MaxValue = MaxFakeProgressValue,
                    TimeToReachMaxValue = TimeSpan.FromSeconds(40),
                    UpdateInterval = TimeSpan.FromSeconds(1)
                });
        }

        private static void StopAndUnsubscribe(IFakeProgress fakeProgress, EventHandler<double> handler)
        {
            fakeProgress.Stop();
            fakeProgress.Changed -= handler;
        }
    }
}
