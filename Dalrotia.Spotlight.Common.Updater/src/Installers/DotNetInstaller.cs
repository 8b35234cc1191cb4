/*
 * Configures the shared Microsoft component installation flow for the .NET runtime. All seven
 * dependencies are passed unchanged to MicrosoftComponentInstaller, and the class supplies only
 * the identifiers and the command-line switches that the base flow reads.
 */
using Dalrotia.Spotlight.Common.Updater.Installers.Certificates;
using Dalrotia.Spotlight.Common.Updater.Installers.Signature;
using Dalrotia.Spotlight.Common.Updater.Network;
using Dalrotia.Spotlight.Common.Updater.Tracking;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Utils;

namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    internal sealed class DotNetInstaller : MicrosoftComponentInstaller
    {
        /// <summary>
        /// Also returned as TrackingComponentId, so update-attempt tracking records this installer
        /// under the same key.
        /// </summary>
        public const string ComponentId = "dotnet";

        public DotNetInstaller(UpdateInfo             info,
                               ISignatureVerifier     signatureVerifier,
                               IUpdateDownloader      updateDownloader,
                               IProcessStarter        processStarter,
                               ICertificateInstaller  certificateInstaller,
                               IFileLocker            fileLocker,
                               IUpdateAttemptTracker  updateAttemptTracker)
            : base(info,
                   signatureVerifier,
                   updateDownloader,
                   processStarter,
                   certificateInstaller,
                   fileLocker,
                   updateAttemptTracker)
        {
        }

        public override string TrackingComponentId => ComponentId;
        protected override    string Component        => ".NET";
        /// <summary>
        /// Switches for a quiet run that does not restart the machine.
        /// </summary>
        protected override    string Args             => "/q /norestart";
    }
}
