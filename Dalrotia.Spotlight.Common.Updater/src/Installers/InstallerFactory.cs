/*
 * Maps an update's ComponentId to the installer that handles it and wires that installer with the
 * shared services injected here. Spotlight and bootstrapper updates share SpotlightInstaller, and
 * the fallback updater gets its own installer. The two third-party components download from the
 * third-party location. Instead of a detector, version checker, registry and the tracked starter,
 * they get certificate installation and the plain process starter. Unknown ids yield None, so
 * callers must handle a component that has no installer.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Updater.Installers.Certificates;
using Dalrotia.Spotlight.Common.Updater.Installers.RunningUiApplicationDetectors;
using Dalrotia.Spotlight.Common.Updater.Installers.Signature;
using Dalrotia.Spotlight.Common.Updater.Network;
using Dalrotia.Spotlight.Common.Updater.Tracking;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Statistics;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    [ExportEx(typeof(IInstallerFactory))]
    internal sealed class InstallerFactory : IInstallerFactory
    {
        private readonly IUpdateDownloaderFactory _updateDownloaderFactory;
        private readonly ISignatureVerifier _signatureVerifier;
        private readonly IProcessStarter _processStarter;
        private readonly ITrackedProcessStarter _trackedProcessStarter;
        /// <summary>
        /// Holds all registered version checkers; Create picks the one for each installer by its
        /// concrete type.
        /// </summary>
        private readonly IEnumerable<IVersionChecker> _versionCheckers;
        /// <summary>
        /// Holds all registered UI application detectors, chosen by concrete type in the same way
        /// as the version checkers.
        /// </summary>
        private readonly IEnumerable<IRunningUiApplicationDetector> _runningUiApplicationDetectors;
        private readonly IVersionExtractor _versionExtractor;
        private readonly ICertificateInstaller _certificateInstaller;
        private readonly IFileLocker _fileLocker;
        private readonly IRegistry _registry;
        private readonly IImpersonate _impersonate;
        private readonly IUpdatePropertiesProvider _updatePropertiesProvider;
        private readonly IWeeklyUpdateStats _weeklyUpdateStats;
        private readonly IUpdateAttemptTracker _updateAttemptTracker;

        public InstallerFactory(IUpdateDownloaderFactory updateDownloaderFactory,
            ISignatureVerifier signatureVerifier,
            IProcessStarter processStarter,
            ITrackedProcessStarter trackedProcessStarter,
            IEnumerable<IVersionChecker> versionCheckers,
            IEnumerable<IRunningUiApplicationDetector> runningUiApplicationDetectors,
            IVersionExtractor versionExtractor,
            ICertificateInstaller certificateInstaller,
            IFileLocker fileLocker,
            IRegistry registry,
            IImpersonate impersonate,
            IUpdatePropertiesProvider updatePropertiesProvider,
            IWeeklyUpdateStats weeklyUpdateStats,
            IUpdateAttemptTracker updateAttemptTracker)
        {
            _updateDownloaderFactory = updateDownloaderFactory;
            _signatureVerifier = signatureVerifier;
            _processStarter = processStarter;
            _trackedProcessStarter = trackedProcessStarter;
            _versionCheckers = versionCheckers;
            _runningUiApplicationDetectors = runningUiApplicationDetectors;
            _versionExtractor = versionExtractor;
            _certificateInstaller = certificateInstaller;
            _fileLocker = fileLocker;
            _registry = registry;
            _impersonate = impersonate;
            _updatePropertiesProvider = updatePropertiesProvider;
            _weeklyUpdateStats = weeklyUpdateStats;
            _updateAttemptTracker = updateAttemptTracker;
        }
        /// <summary>
        /// Each call asks the downloader factory for a new downloader, so every installer gets one
        /// created for it.
        /// </summary>
        public Maybe<IComponentInstaller> Create(UpdateInfo info)
        {
            switch (info.ComponentId)
            {
                // Both ids produce a SpotlightInstaller. First throws InvalidOperationException
                // when no registered detector or checker of the required type exists, so a missing
                // registration fails here instead of returning None.
                case SpotlightInstaller.ComponentId:
                case BootstrapperInstaller.ComponentId:
                    // Only this installer receives the weekly update stats.
                    return new SpotlightInstaller(info,
                        _runningUiApplicationDetectors.First(detector => detector is SpotlightRunningUiApplicationDetector),
                        _updateDownloaderFactory.Create(ProductDefinitions.UpdateDownloadLocation),
                        _versionCheckers.First(checker => checker is SpotlightVersionChecker),
                        _signatureVerifier,
                        _trackedProcessStarter,
                        _impersonate,
                        _versionExtractor,
                        _fileLocker,
                        _registry,
                        _updatePropertiesProvider,
                        _weeklyUpdateStats,
                        _updateAttemptTracker);
                // Wired like the Spotlight case, but with the fallback updater's own detector and
                // version checker, so the version comparison reads the installed fallback updater
                // file.
                case FallbackUpdaterInstaller.ComponentId:
                    return new FallbackUpdaterInstaller(info,
                        _runningUiApplicationDetectors.First(detector => detector is FallbackUpdaterRunningUiApplicationDetector),
                        _updateDownloaderFactory.Create(ProductDefinitions.UpdateDownloadLocation),
                        _versionCheckers.First(checker => checker is FallbackUpdaterVersionChecker),
                        _signatureVerifier,
                        _trackedProcessStarter,
                        _impersonate,
                        _versionExtractor,
                        _fileLocker,
                        _registry,
                        _updatePropertiesProvider,
                        _updateAttemptTracker);
                // Third-party installers download from the separate third-party location and need
                // no detector, version checker, registry or impersonation.
                case DotNetInstaller.ComponentId:
                    return new DotNetInstaller(info,
                        _signatureVerifier,
                        _updateDownloaderFactory.Create(ProductDefinitions.UpdateDownloadLocationThirdParty),
                        _processStarter,
                        _certificateInstaller,
                        _fileLocker,
                        _updateAttemptTracker);
                // Wired exactly like the .NET installer; only the concrete type differs.
                case WebView2Installer.ComponentId:
                    return new WebView2Installer(info,
                        _signatureVerifier,
                        _updateDownloaderFactory.Create(ProductDefinitions.UpdateDownloadLocationThirdParty),
                        _processStarter,
                        _certificateInstaller,
                        _fileLocker,
                        _updateAttemptTracker);
                // Any other id returns None instead of throwing, leaving the caller to decide what
                // to do with the component.
                default:
                    return Maybe<IComponentInstaller>.None;
            }
        }
    }
}
