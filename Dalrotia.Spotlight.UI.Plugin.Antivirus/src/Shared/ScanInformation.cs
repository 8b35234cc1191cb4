/*
 * Decides whether a full antivirus scan is due, using a single 90-day period. The last full scan
 * date is read from global settings and measured against the injected clock; when no date is
 * stored, the installation age is used instead. IsFullScanRequiredFeed emits whenever the scanner
 * client reports a finished full scan, so subscribers can call IsFullScanRequired again.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Shared
{
    [ExportEx(typeof(IScanInformation))]
    internal class ScanInformation : IScanInformation
    {
        private static readonly TimeSpan _fullScanNotificationPeriod = TimeSpan.FromDays(90);
        private readonly IReadOnlyGlobalSettings _globalSettings;
        private readonly IClock _clock;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;

        public ScanInformation(
            IReadOnlyGlobalSettings globalSettings,
            IAntivirusScannerServiceClient antivirusScannerServiceClient,
            IClock clock,
            ISpotlightInstallationDate spotlightInstallationDate)
        {
            _globalSettings = globalSettings;
            _clock = clock;
            _spotlightInstallationDate = spotlightInstallationDate;
            // FromEventPattern binds to the event by its string name and attaches a handler for
            // each subscription. Finishes with any profile other than Full are filtered out, and
            // the event data is reduced to Unit.
            IsFullScanRequiredFeed = Observable.FromEventPattern<AntivirusScanFinishedEventArgs>(antivirusScannerServiceClient, "ScanFinished")
                                               .Where(x => x.EventArgs.State.Profile == AvScanProfile.Full)
                                               .Select(x => Unit.Default);
        }

        public bool IsFullScanRequired()
        {
            // With a stored date, a scan 100 days ago gives true and one 30 days ago gives false.
            // Without a stored date the installation age decides, and an unknown installation date
            // counts as zero, so the result is false.
            return LastFullScanAgo.Match(some => some >= _fullScanNotificationPeriod,
                                         () =>
                                         {
                                             return _spotlightInstallationDate.ElapsedTime.ValueOr(TimeSpan.Zero) >= _fullScanNotificationPeriod;
                                         });
        }

        public IObservable<Unit> IsFullScanRequiredFeed { get; }

        public Maybe<TimeSpan> LastFullScanAgo
        {
            get
            {
                // DateTime.MinValue is both the default when the key is missing and the marker for
                // no recorded full scan.
                var lastScanDate = _globalSettings.Read(SettingsSections.AntivirusScan, "LastFullScan", DateTime.MinValue);

                if (lastScanDate == DateTime.MinValue)
                {
                    return Maybe.None;
                }

                // The stored value is subtracted from UtcNow, so it is compared as UTC. A date in
                // the future yields a negative span, which never reaches the 90-day threshold.
                return _clock.UtcNow - lastScanDate;
            }
        }
    }
}
