/*
 * Installs the secure browser by building a silent command line and creating a download folder in
 * the active user's temp directory. It passes both to the shared downloading installer, together
 * with the caller's progress handler and token and a parser for the setup's exit code. If there is
 * no active session or the folder cannot be created, it returns GenericError and nothing is
 * downloaded.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Installer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SecureBrowser.Installer
{
    interface ISecureBrowserInstaller
    {
        Task<InstallationResult> InstallAsync(ProgressHandler progressHandler, bool setAsDefaultBrowser, RunSource runSource, CancellationToken ct);
    }

    [ExportEx(typeof(ISecureBrowserInstaller))]
    class SecureBrowserInstaller : ISecureBrowserInstaller
    {
        readonly ILogger _logger = Common.Utils.Logging.LoggerFactory.GetLogger<SecureBrowserInstaller>();
        readonly IDownloadingInstaller _installer;
        readonly IImpersonate _impersonate;
        readonly IUserModeHelperBackend _userModeHelperBackend;
        readonly IFileSystemBackend _fileSystemBackend;

        public SecureBrowserInstaller(IDownloadingInstaller installer, IImpersonate impersonate, IUserModeHelperBackend userModeHelperBackend, IFileSystemBackend fileSystemBackend)
        {
            _installer = installer;
            _impersonate = impersonate;
            _userModeHelperBackend = userModeHelperBackend;
            _fileSystemBackend = fileSystemBackend;
        }

        public async Task<InstallationResult> InstallAsync(ProgressHandler progressHandler, bool setAsDefaultBrowser, RunSource runSource, CancellationToken ct)
        {
            // Example: a UI run that also sets the default browser gives "/s
            // /run_source=dalrotia_ui /make-default".
            var installArgs = "/s /run_source=" + GetRunSourceString(runSource);

            if (setAsDefaultBrowser)
            {
                installArgs += " /make-default";
            }

            // The folder is created while impersonating the active session's user, inside that
            // user's expanded temp path.
            var folder = CreateTemporaryFolderWithImpersonation();
            if (!folder.HasValue())
            {
                _logger.Error("Failed to create temporary directory for installation.");
                return InstallationResult.GenericError;
            }

            // ValueOrThrow cannot throw here, since the empty case has already returned; the
            // setup's exit code is turned into a result by ParseInstallerExitCode.
            return await _installer.DownloadAndInstallAsync(
                new InstallationInfo(
                    "securebrowser",
                    new Uri("https://cdn.browser-vendor.example/downloads/browser_setup.exe"),
                    installArgs,
                    ParseInstallerExitCode,
                    progressHandler,
                    ct,
                    InstallationReason.User, false, false, folder.ValueOrThrow("Download path not available.")
                ));
        }

        /// <summary>
        /// Every run source other than UI and Installer is reported as the update source.
        /// </summary>
        string GetRunSourceString(RunSource runSource)
        {
            switch (runSource)
            {
                case RunSource.UI:
                    return "dalrotia_ui";

                case RunSource.Installer:
                    return "dalrotia_install_ncp";

                default:
                    return "dalrotia_update";
            }
        }

        Maybe<string> CreateTemporaryFolderWithImpersonation()
        {
            // Stays None when there is no active session or when directory creation reports
            // failure, so the caller sees a single empty outcome for both.
            Maybe<string> result = Maybe.None;

            _impersonate.GetActiveSessionId()
                .MatchSome(sessionId =>
                {
                    // The session is set first so that the expansion below is done for that
                    // session; the new GUID name gives each call its own folder.
                    _userModeHelperBackend.SessionId = (int) sessionId;
                    var temporaryPath = _userModeHelperBackend.ExpandEnvironmentVariables($@"%temp%\{Guid.NewGuid()}");
                    _impersonate.ImpersonateAsUser(sessionId, h =>
                    {
                        if (_fileSystemBackend.CreateDirectory(temporaryPath))
                        {
                            result = temporaryPath;
                        }
                    });
                });

            return result;
        }

        /// <summary>
        /// Example: exit code 0 gives Success, 1 or 2 give RebootRequired, and any other code such
        /// as 3 or -1 gives GenericError.
        /// </summary>
        static InstallationResult ParseInstallerExitCode(int exitCode) => exitCode switch
        {
            0 => InstallationResult.Success,
            1 => InstallationResult.RebootRequired,
            2 => InstallationResult.RebootRequired,
            _ => InstallationResult.GenericError
        };
    }
}
