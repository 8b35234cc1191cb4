/*
 * Sets up the product installer on top of the shared download, verify and start flow. It supplies
 * silent installer arguments and uses the installed service file as the source of the current
 * version. Weekly update statistics are opened at the start of RunSilent, before the base checks
 * run. They are closed as failed in OnError, before the base error handling.
 */
using Dalrotia.Spotlight.Common.Updater.Installers.RunningUiApplicationDetectors;
using Dalrotia.Spotlight.Common.Updater.Installers.Signature;
using Dalrotia.Spotlight.Common.Updater.Network;
using Dalrotia.Spotlight.Common.Updater.Tracking;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Statistics;
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;

namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    sealed class SpotlightInstaller : SpotlightComponentInstaller
    {
        /// <summary>
        /// Returned as TrackingComponentId, so each attempt the base class tracks is recorded under
        /// this value.
        /// </summary>
        public const string ComponentId = "spotlight";
        public override string TrackingComponentId => ComponentId;

        private readonly IWeeklyUpdateStats _weeklyUpdateStats;
        /// <summary>
        /// The same instance is passed to the base constructor; it is kept here too because the
        /// base field is private.
        /// </summary>
        private readonly IVersionExtractor _versionExtractor;

        public SpotlightInstaller(UpdateInfo info,
            IRunningUiApplicationDetector runningUiApplicationDetector,
            IUpdateDownloader updateDownloader,
            IVersionChecker versionChecker,
            ISignatureVerifier verifier,
            ITrackedProcessStarter trackedProcessStarter,
            IImpersonate impersonate,
            IVersionExtractor versionExtractor,
            IFileLocker fileLocker,
            IRegistry registry,
            IUpdatePropertiesProvider updatePropertiesProvider,
            IWeeklyUpdateStats weeklyUpdateStats,
            IUpdateAttemptTracker updateAttemptTracker)
            : base(info, runningUiApplicationDetector, updateDownloader, versionChecker, verifier, trackedProcessStarter, impersonate, versionExtractor, fileLocker, registry, updatePropertiesProvider, updateAttemptTracker)
        {
            _weeklyUpdateStats = weeklyUpdateStats;
            _versionExtractor = versionExtractor;
        }

        protected override string GetDefaultArgs()
        {
            // Passed unchanged to the downloaded installer's process start and written to the base
            // class's log entry.
            return @"/verysilent /norestart /suppressmsgboxes";
        }

        protected override string GetVersionFileName()
        {
            // The version read from this file is the current version in the tracking properties
            // and the first value given to SetVersions.
            return ProductDefinitions.ServicePath;
        }

        /// <summary>
        /// Statistics are recorded before the base checks, so an attempt counts even if the file is
        /// missing or unsigned.
        /// </summary>
        protected override ExitCode RunSilent(FileInfo fileInfo)
        {
            _weeklyUpdateStats.TrackAttemptStart(UpdaterType.SpotlightUpdater);
            // Installed service version first, downloaded package version second; either is empty
            // when unreadable.
            _weeklyUpdateStats.SetVersions(_versionExtractor.GetVersion(GetVersionFileName()).ToVersionString(string.Empty),
                _versionExtractor.GetVersion(fileInfo).ToVersionString(string.Empty));

            // The base result is returned unchanged, so Execute tracks it and decides on OnError
            // exactly as for the base class.
            return base.RunSilent(fileInfo);
        }

        /// <summary>
        /// Closes the weekly attempt as failed; this runs only for ExitCode.Error, so other
        /// failures leave the attempt without an end here.
        /// </summary>
        protected override void OnError()
        {
            _weeklyUpdateStats.TrackAttemptEnd(UpdaterType.SpotlightUpdater, false);
            base.OnError();
        }
    }
}
