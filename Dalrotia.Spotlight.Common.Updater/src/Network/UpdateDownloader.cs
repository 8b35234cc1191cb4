/*
 * Downloads an update package into a per-instance folder under a download root, retrying failed
 * transfers, and prunes earlier download folders first. GetTempFileName creates the root with a
 * restricted ACL if it is missing, clears old subfolders, creates this instance's GUID-named
 * subfolder and returns the target path. DownloadFile then calls IHttpClient.DownloadFile up to
 * three times. A subfolder is removed only if it is not the fallback updater's folder, is at least
 * an hour old and holds no locked executable. Failures are logged and come back as Maybe.None.
 */
using System;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Updater.Installers;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.Network
{
    internal sealed class UpdateDownloader : IUpdateDownloader
    {
        /// <summary>
        /// The pause after each failed attempt, including the last. With the default 30 seconds and
        /// three attempts, a download that always fails sleeps 90 seconds in total before returning
        /// None.
        /// </summary>
        public TimeSpan RetryTimeoutSeconds { get; set; } = TimeSpan.FromSeconds(30);
        private const    int      MaxDownloadAttempts = 3;

        private readonly IHttpClient  _httpClient;
        private readonly string       _subfolder;
        private readonly string       _downloadRootFolder;
        private readonly ILogger      _logger = LoggerFactory.GetLogger<UpdateDownloader>();

        /// <summary>
        /// Holds the message of the most recent failed attempt and is reset at the start of every
        /// attempt.
        /// </summary>
        private string LastError { get; set; } = string.Empty;

        public UpdateDownloader(IHttpClient httpClient,
                                string      downloadFolder)
        {
            _httpClient         = httpClient;
            _downloadRootFolder = downloadFolder;
            // Each instance gets its own GUID-named subfolder. Repeated calls on one instance
            // reuse it, while separate instances do not share one.
            _subfolder          = Path.Combine(_downloadRootFolder,
                                               Guid.NewGuid().ToString());
        }

        public Maybe<FileInfo> DownloadUpdate(UpdateInfo info)
        {
            try
            {
                var tempDownloadFolderAndFileName = GetTempFileName(info);
                _logger.Verbose("GetFromServer: Getting {DownloadUrl} as {Destination}",
                                info.DownloadUrl,
                                tempDownloadFolderAndFileName);

                return DownloadFile(info.DownloadUrl, tempDownloadFolderAndFileName);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to download {DownloadUrl}", info.DownloadUrl);
                return Maybe.None;
            }
        }

        private Maybe<FileInfo> DownloadFile(Uri address, FileInfo destination)
        {
            for (int i = 1; i <= MaxDownloadAttempts; i++)
            {
                try
                {
                    LastError = string.Empty;
                    _httpClient.DownloadFile(address, destination.FullName);
                    // Refresh makes the returned FileInfo reflect the downloaded file, since
                    // FileInfo caches Exists and Length from when it was first read.
                    destination.Refresh();
                    _logger.Verbose("Download attempt {Attempt}/{MaxAttempts} from {Address} to {Destination} was successful",
                                    i, MaxDownloadAttempts, address, destination);
                    return destination;
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                    _logger.Warning("Download attempt {Attempt}/{MaxAttempts} from {Address} to {Destination} has failed: {LastError}",
                                    i, MaxDownloadAttempts, address, destination, LastError);
                }

                System.Threading.Thread.Sleep(RetryTimeoutSeconds);
            }

            return Maybe.None;
        }

        private FileInfo GetTempFileName(UpdateInfo updateInfo)
        {
            // Order matters: the root must exist before it is scanned, and clearing runs before
            // this instance's subfolder is created. On later calls that subfolder is usually under
            // an hour old and is skipped, unless the instance has lived longer than an hour.
            EnsureDownloadFolderExists();
            TryClearDownloadFolder();
            Directory.CreateDirectory(_subfolder);

            var fi = new FileInfo(Path.Combine(_subfolder,
                                               updateInfo.FileName));

            return fi;
        }

        private void TryClearDownloadFolder()
        {
            if(!Directory.Exists(_downloadRootFolder))
                return;

            try
            {
                var dir = new DirectoryInfo(_downloadRootFolder);
                foreach (var subFolder in dir.GetDirectories())
                {
                    TryClearDownloadSubFolder(subFolder);
                }
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Failed to clear download folder {DownloadRootFolder}", _downloadRootFolder);
            }
        }

        private void TryClearDownloadSubFolder(DirectoryInfo subFolder)
        {
            try
            {
                // Only the last path segment of the fallback updater folder is compared,
                // case-insensitively, so a subfolder with that name directly under the root is
                // always kept.
                var fallbackUpdaterFolderName = Path.GetFileName(ProductDefinitions.FallbackUpdaterFolder);

                if (subFolder.Name.Equals(fallbackUpdaterFolderName, StringComparison.OrdinalIgnoreCase))
                    return;

                var threshold = TimeSpan.FromHours(1);
                // Example: a folder created 30 minutes ago is below the one-hour threshold and is
                // left alone; one created 90 minutes ago moves on to the lock check.
                if (DateTime.UtcNow - subFolder.CreationTimeUtc < threshold)
                {
                    _logger.Verbose("Skipping folder {SubFolder} because it was created less than {Threshold} ago",
                                    subFolder, threshold);
                    return;
                }

                if (HasLockedExecutables(subFolder))
                {
                    _logger.Warning("Skipping folder {SubFolder} because one or more executables are in use", 
                                    subFolder);
                    return;
                }

                // Files are deleted one by one, so an undeletable file is logged and skipped. If
                // any file remains, the recursive delete below throws, and the outer handler logs
                // it.
                foreach (FileInfo file in subFolder.GetFiles("*", SearchOption.AllDirectories))
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
                    {
                        _logger.Warning(ex, "Couldn't delete file {File}", file);
                    }
                }

                subFolder.Delete(recursive: true);
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
            {
                _logger.Warning(ex, "Couldn't delete subfolder {SubFolder}", subFolder);
            }
        }

        private bool HasLockedExecutables(DirectoryInfo folder)
        {
            // An executable counts as in use if it cannot be opened for writing with no sharing.
            // IOException covers a file held open elsewhere, and UnauthorizedAccessException
            // covers read-only or access-denied files; the first such file ends the scan.
            foreach (FileInfo exeFile in folder.GetFiles("*.exe", SearchOption.AllDirectories))
            {
                try
                {
                    using (new FileStream(exeFile.FullName, FileMode.Open, FileAccess.Write, FileShare.None))
                    {
                    }
                }
                catch (IOException)
                {
                    return true;
                }
                catch (UnauthorizedAccessException)
                {
                    return true;
                }
            }

            return false;
        }

        private void EnsureDownloadFolderExists()
        {
            // The ACL is restricted only when this call creates the root; an existing root keeps
            // its permissions.
            if (!Directory.Exists(_downloadRootFolder))
            {
                Directory.CreateDirectory(_downloadRootFolder);
                FileSystemSecurityHelper.RestrictAcl(_downloadRootFolder);
            }
        }
    }
}
