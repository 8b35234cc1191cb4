/*
 * Immutable bundle of everything one download-and-install run needs: the download source and
 * target folder, how to start the installer and interpret its exit code, where progress goes, and
 * the token that cancels the run. All values are set once in the constructor and exposed
 * read-only.
 */
using System;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Core.Installer
{
    public class InstallationInfo
    {
        public string TrackingComponentName { get; }
        public Uri DownloadUri { get; }
        public string InstallerCommandLineParameters { get; }
        /// <summary>
        /// Shared progress sink: the download phase fills it up to 75 and the installer runner
        /// continues from 75.
        /// </summary>
        public ProgressHandler ProgressHandler { get; }
        /// <summary>
        /// Maps the installer process's exit code to an InstallationResult; InstallerRunner calls
        /// it only when an exit code was obtained.
        /// </summary>
        public Func<int, InstallationResult> ParseExitCode { get; }
        /// <summary>
        /// Passed to the file download and to the step wait in ProgressHandler.ApplyStepAsync.
        /// </summary>
        public CancellationToken CancellationToken { get; }
        public InstallationReason Reason { get; }
        public bool IsAzureCodeSigningSupported { get; }
        public bool InstallInUserContext { get; }
        public string DownloadFolder { get; }

        public InstallationInfo(string trackingComponentName,
            Uri downloadUri,
            string installerCommandLineParameters,
            Func<int, InstallationResult> parseExitCode,
            ProgressHandler progressHandler,
            CancellationToken cancellationToken,
            InstallationReason reason,
            bool isAzureCodeSigningSupported,
            bool installInUserContext,
            string downloadFolder)
        {
            TrackingComponentName = trackingComponentName;
            DownloadUri = downloadUri;
            InstallerCommandLineParameters = installerCommandLineParameters;
            ParseExitCode = parseExitCode;
            ProgressHandler = progressHandler;
            CancellationToken = cancellationToken;
            Reason = reason;
            IsAzureCodeSigningSupported = isAzureCodeSigningSupported;
            InstallInUserContext = installInUserContext;
            DownloadFolder = downloadFolder;
        }
    }
}
