/*
 * Downloads an installer file and hands it to the installer runner, turning download failures
 * directly into an installation result. DownloadAndInstallAsync awaits DownloadAsync, whose Result
 * holds either the downloaded file path or an InstallationResult; only a file path reaches
 * IInstallerRunner.InstallAsync. Download progress is scaled into the 0 to 75 range of the shared
 * progress handler, and the runner continues from 75. Download start and end are reported to the
 * event tracker, the end event carrying error text when an exception occurred.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using DryIocAttributes;
using Serilog;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.Web;
using Dalrotia.Spotlight.Service.Core.Telemetry;

namespace Dalrotia.Spotlight.Service.Core.Installer
{
    [ExportEx(typeof(IDownloadingInstaller))]
    internal class DownloadingInstaller : IDownloadingInstaller
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DownloadingInstaller>();

        /// <summary>
        /// Top of the download phase on the overall 0 to 100 progress scale; InstallerRunner starts
        /// its own range at the same 75.
        /// </summary>
        private const int MaxDownloadProgress = 75;

        private readonly IEventTracker _eventTracker;
        private readonly IFileDownloader _fileDownloader;
        private readonly IInstallerRunner _installerRunner;

        public DownloadingInstaller(IEventTracker eventTracker,
            IFileDownloader fileDownloader,
            IInstallerRunner installerRunner)
        {
            _eventTracker = eventTracker;
            _fileDownloader = fileDownloader;
            _installerRunner = installerRunner;
        }

        public async Task<InstallationResult> DownloadAndInstallAsync(InstallationInfo installationInfo)
        {
            _logger.Information("Starting {Method} for {Component}", nameof(DownloadAndInstallAsync), installationInfo.TrackingComponentName);

            // The inner await yields the download Result; Match either runs the installer on the
            // file or wraps the failure result in a completed task, so both branches give a Task
            // that the outer await unwraps.
            var installationResult = await (await DownloadAsync(installationInfo)).Match(async file => await _installerRunner.InstallAsync(file, installationInfo),
                result => Task.FromResult(result));

            _logger.Information("Finished {Method} for {Component} with {Result}",
                nameof(DownloadAndInstallAsync),
                installationInfo.TrackingComponentName,
                installationResult);

            return installationResult;
        }

        private async Task<Result<string, InstallationResult>> DownloadAsync(InstallationInfo installationInfo)
        {
            _logger.Information("Downloading from {Uri} to {Destination}", installationInfo.DownloadUri, installationInfo.DownloadFolder);

            _eventTracker.ComponentDownloadStart(installationInfo);

            try
            {
                var downloadedFile = await _fileDownloader.DownloadFileAsync(installationInfo.DownloadUri,
                    installationInfo.DownloadFolder,
                    installationInfo.CancellationToken,
                    progress =>
                    {
                        // Integer arithmetic: a download progress of 50 becomes 50 * 75 / 100 =
                        // 3750 / 100 = 37, and 100 becomes 75.
                        installationInfo.ProgressHandler.ApplyValue(progress * MaxDownloadProgress / 100);
                    });

                TrackDownloadEnd(installationInfo);

                // The file path string converts into the success side of the Result.
                return downloadedFile;
            }
            catch (OperationCanceledException opException)
            {
                _logger.Warning("Download cancelled");
                TrackDownloadEnd(installationInfo, opException);
                return InstallationResult.Cancelled;
            }
            catch (Exception e)
            {
                _logger.Warning("Error downloading : {Message}", e.Message);
                TrackDownloadEnd(installationInfo, e);
                return InstallationResult.DownloadFailed;
            }
        }

        private void TrackDownloadEnd(InstallationInfo installationInfo, Exception exception = null)
        {
            // For a WebException carrying an HTTP response, the status code is appended to the
            // message; otherwise the message alone, or null when no exception was passed.
            var errorInformation = (exception as WebException)?.Response is HttpWebResponse httpWebResponse
                ? $"{exception.Message} Status code : {httpWebResponse.StatusCode}"
                : exception?.Message;

            // Success is reported exactly when no exception was passed.
            _eventTracker.ComponentDownloadEnd(installationInfo, exception == null, errorInformation);
        }
    }
}
