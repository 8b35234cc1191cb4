/*
 * Base class for installers of Microsoft-signed third-party packages. Execute downloads the
 * package, then RunSilent checks it and launches it with the subclass's Args. Every outcome,
 * including a failed download, goes to the attempt tracker under TrackingComponentId. Before
 * launching, two root certificates from the resources are ensured to be installed. The file is
 * then locked while its signature is checked and the process is started. Subclasses supply only
 * the tracking id, the component name for logs and the command-line arguments.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using Dalrotia.Spotlight.Common.Updater.Installers.Certificates;
using Dalrotia.Spotlight.Common.Updater.Installers.Signature;
using Dalrotia.Spotlight.Common.Updater.Network;
using Dalrotia.Spotlight.Common.Updater.Properties;
using Dalrotia.Spotlight.Common.Updater.Tracking;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;
using Resources = Dalrotia.Spotlight.Common.Updater.Properties.Resources;

namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    internal abstract class MicrosoftComponentInstaller : IComponentInstaller
    {
        public abstract string TrackingComponentId { get; }
        protected abstract string Component { get; }
        protected abstract string Args { get; }

        private readonly UpdateInfo _info;
        private readonly ISignatureVerifier _signatureVerifier;
        private readonly IUpdateDownloader _updateDownloader;
        private readonly IProcessStarter _processStarter;
        private readonly ICertificateInstaller _certificateInstaller;
        private readonly IFileLocker _fileLocker;
        private readonly IUpdateAttemptTracker _updateAttemptTracker;
        private readonly ILogger _logger = LoggerFactory.GetLogger<MicrosoftComponentInstaller>();
        
        protected MicrosoftComponentInstaller(
            UpdateInfo info,
            ISignatureVerifier signatureVerifier,
            IUpdateDownloader updateDownloader,
            IProcessStarter processStarter,
            ICertificateInstaller certificateInstaller,
            IFileLocker fileLocker,
            IUpdateAttemptTracker updateAttemptTracker)
        {
            _info = info;
            _signatureVerifier = signatureVerifier;
            _updateDownloader = updateDownloader;
            _processStarter = processStarter;
            _certificateInstaller = certificateInstaller;
            _fileLocker = fileLocker;
            _updateAttemptTracker = updateAttemptTracker;
        }

        public ExitCode Execute()
        {
            // A download that yields no file maps to DownloadError, and RunSilent is not called.
            ExitCode result = _updateDownloader.DownloadUpdate(_info).Match<ExitCode>(RunSilent, () => ExitCode.DownloadError);
            // Tracking runs after both paths, so failures are recorded as well as successes.
            _updateAttemptTracker.Track(TrackingComponentId, result);
            return result;
        }

        private ExitCode RunSilent(System.IO.FileInfo fileInfo)
        {
            //check if the file exists 
            if (!fileInfo.Exists)
            {
                _logger.Error("File does not exist");
                return ExitCode.Error;
            }

            // Certificates are ensured before the lock is taken and before the Microsoft signature
            // check below.
            EnsureRequiredCertificatesAreInstalled();

            ExitCode exitCode;
            try
            {
                // The lock is held to the end of the try block, covering both the signature check
                // and the process start. It is released when the block ends, including on an early
                // return or an exception.
                using var lockHandle = _fileLocker.Lock(fileInfo);
                //check the signature of the file
                if (!_signatureVerifier.IsSigned(fileInfo, KnownCommonNames.Microsoft))
                {
                    _logger.Error("File signature check failed {FileName}", fileInfo.Name);
                    exitCode = ExitCode.FileVerificationError;
                    return exitCode;
                }

                _logger.Verbose("Installing {Component} from {FileInfo} with args {DefaultArgs}", Component,
                    fileInfo, Args);

                // Ok means only that TryStart produced a value; a start that returns nothing maps
                // to Error.
                exitCode = _processStarter.WithFile(fileInfo)
                    .WithArguments(Args)
                    .TryStart()
                    .Match(_ => ExitCode.Ok, () => ExitCode.Error);
            }
            catch (Exception e)
            {
                // Any exception from locking, verifying or starting becomes Error instead of
                // escaping to Execute.
                _logger.Error(e, "Error installing update from {FileInfo}", fileInfo);
                exitCode = ExitCode.Error;
            }

            return exitCode;
        }

        private void EnsureRequiredCertificatesAreInstalled()
        {
            IEnumerable<CertificateInfo> requiredCertificates = new CertificateInfo[]
            {
                new(new X509Certificate2(Resources.MicRooCerAut2011_2011_03_22), StoreName.Root),
                new(new X509Certificate2(Resources.MicRooCerAut_2010_06_23), StoreName.Root)
            };

            // Each certificate is attempted on its own. A failure is logged as a warning with the
            // subject, or "?" when no subject is available, and the install continues.
            foreach (var certificate in requiredCertificates)
            {
                try
                {
                    _certificateInstaller.EnsureInstalled(certificate.Certificate, certificate.StoreName);
                }
                catch (Exception e)
                {
                    _logger.Warning(e, "Failed to install certificate {Subject}",
                        certificate.Certificate.TryGetSubject() ?? "?");
                }
            }
        }
    }
}
