/*
 * Starts a separate update tracker process for an installer and returns it wrapped, or None when
 * any step fails. TryStartFor makes a copy of the tracker in the installer's directory, locks that
 * copy, checks that it is Dalrotia-signed, and only then launches it. The arguments name the
 * installer, a postponed event file, the folder for unsent telemetry events and the product log
 * file. The injected collaborators are used in that order within a single call and hold no state
 * between calls.
 */
using System;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;
using Dalrotia.Spotlight.Common.Updater.Installers;
using Dalrotia.Spotlight.Common.Updater.Installers.Signature;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;
using IProcessStarter = Dalrotia.Spotlight.Common.Updater.Utils.IProcessStarter;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Common.Updater.Tracking
{
    /// <summary>
    /// Registered with the container as the IUpdateTrackerStarter export.
    /// </summary>
    [ExportEx(typeof(IUpdateTrackerStarter))]
    internal class UpdateTrackerStarter : IUpdateTrackerStarter
    {
        private readonly IUpdateTrackerCopy _updateTrackerCopy;
        private readonly IFileLocker        _fileLocker;
        private readonly ISignatureVerifier _verifier;
        private readonly IProcessStarter    _processStarter;
        /// <summary>
        /// Only its StoragePath is read, and it is passed to the tracker as the unsent events
        /// folder.
        /// </summary>
        private readonly IConfiguration    _mixpanelConfiguration;

        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdateTrackerStarter>();

        public UpdateTrackerStarter(IUpdateTrackerCopy  updateTrackerCopy,
                                    IFileLocker         fileLocker,
                                    ISignatureVerifier  signatureVerifier,
                                    IProcessStarter     processStarter,
                                    IConfiguration      mixpanelConfiguration)
        {
            _updateTrackerCopy = updateTrackerCopy;
            _fileLocker        = fileLocker;
            _verifier          = signatureVerifier;
            _processStarter    = processStarter;
            _mixpanelConfiguration = mixpanelConfiguration;
        }

        /// <summary>
        /// Returns None when the copy fails, the signature check fails, or anything throws.
        /// </summary>
        public Maybe<IUpdateTrackerProcess> TryStartFor(string installerExePath, string postponedEventPath)
        {
            try
            {
                // The copy is placed beside the installer, so for "C:\Temp\setup.exe" the
                // directory is "C:\Temp". A null result means there is no copy, and the method
                // stops before locking anything.
                var updateTrackerFile = _updateTrackerCopy.Create(Path.GetDirectoryName(installerExePath));
                if (updateTrackerFile == null)
                    return Maybe.None;

                // The file is held locked from the signature check until the process starts, so it
                // cannot be swapped after it has been verified.
                using (_fileLocker.Lock(updateTrackerFile))
                {
                    if (!_verifier.IsDalrotiaSigned(updateTrackerFile))
                    {
                        _logger.Error("File signature check failed {FileName}", updateTrackerFile.Name);
                        return Maybe.None;
                    }

                    // Each path is wrapped in quotes so that paths with spaces reach the tracker
                    // as single arguments.
                    string arguments = $"/ExecutablePath=\"{installerExePath}\" " +
                                       $"/PostponedEventPath=\"{postponedEventPath}\" " +
                                       $"/UnsentEventsFolderPath=\"{_mixpanelConfiguration.StoragePath}\" " +
                                       $"/LogPath=\"{ProductDefinitions.LogFilePath}\"";

                    // Output is redirected and no window is created. Select wraps the started
                    // process in UpdateTrackerProcess.
                    return _processStarter.WithFile(updateTrackerFile)
                                          .WithArguments(arguments)
                                          .WithRedirectedOutput()
                                          .WithCreateNoWindow()
                                          .TryStart()
                                          .Select<IUpdateTrackerProcess>(proc => new UpdateTrackerProcess(proc));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the copy, lock, signature check or start are logged here and
                // turned into None, so this method does not throw to its callers.
                _logger.Error(ex, "Error starting updater tracker");
                return Maybe.None;
            }
        }
    }
}
