/*
 * Plugs the fallback updater into the shared Spotlight component installation flow. Every
 * dependency is passed unchanged to SpotlightComponentInstaller. This class overrides only the
 * tracking identifier, the default installer arguments and the file whose version is checked. The
 * steps that read these overrides, and when they read them, belong to the base class.
 */
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Updater.Installers.RunningUiApplicationDetectors;
using Dalrotia.Spotlight.Common.Updater.Installers.Signature;
using Dalrotia.Spotlight.Common.Updater.Network;
using Dalrotia.Spotlight.Common.Updater.Tracking;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    internal sealed class FallbackUpdaterInstaller : SpotlightComponentInstaller
    {
        /// <summary>
        /// TrackingComponentId returns "fallbackupdater", not this value, so the two identifiers
        /// are separate strings.
        /// </summary>
        public const string   ComponentId              = "bootstrapper";

        public FallbackUpdaterInstaller(UpdateInfo                info,
                                        IRunningUiApplicationDetector runningUiApplicationDetector,
                                        IUpdateDownloader             updateDownloader,
                                        IVersionChecker               versionChecker,
                                        ISignatureVerifier            verifier,
                                        ITrackedProcessStarter        trackedProcessStarter,
                                        IImpersonate                  impersonate,
                                        IVersionExtractor             versionExtractor,
                                        IFileLocker                   fileLocker,
                                        IRegistry                     registry,
                                        IUpdatePropertiesProvider     updatePropertiesProvider,
                                        IUpdateAttemptTracker         updateAttemptTracker
        ) : base(info,
                 runningUiApplicationDetector,
                 updateDownloader,
                 versionChecker,
                 verifier,
                 trackedProcessStarter,
                 impersonate,
                 versionExtractor,
                 fileLocker,
                 registry,
                 updatePropertiesProvider,
                 updateAttemptTracker)
        {
        }

        public override string TrackingComponentId => "fallbackupdater";

        /// <summary>
        /// Default argument string for the installer run; it names a single action,
        /// RegisterFallbackUpdater.
        /// </summary>
        protected override string GetDefaultArgs() => "Action=RegisterFallbackUpdater";

        /// <summary>
        /// The version is read from the fallback updater executable inside its own folder, with the
        /// path built from the two product constants.
        /// </summary>
        protected override string GetVersionFileName()
            => Path.Combine(ProductDefinitions.FallbackUpdaterFolder,
                            ProductDefinitions.FallbackUpdaterFileName);
    }
}
