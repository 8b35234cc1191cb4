/*
 * Decides whether the current process may go ahead with administrative work. It returns true at
 * once when UAC is switched off, or when the process already runs as an administrator and no
 * prompt is forced. Otherwise it starts a helper executable from the application's base directory,
 * but only after the file's signature check passes. It then waits for the helper to exit and
 * treats its exit code as the answer. IsAvailable reads the EnableLUA policy from the registry.
 */
using System;
using System.IO;
using System.Security.Principal;
using Dalrotia.Spotlight.Common.Interface.Support;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Functional.Utils;
using DryIoc;
using DryIocAttributes;
using Microsoft.Win32;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.UAC
{
    [ExportEx(typeof(IUserAccountControl))]
    public class UserAccountControl : IUserAccountControl
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(UserAccountControl));
        private readonly IFileSignatureVerification _fileSignatureVerification;

        public UserAccountControl(IFileSignatureVerification fileSignatureVerification)
        {
            _fileSignatureVerification = fileSignatureVerification;
        }

        public bool IsAvailable()
        {
            // A major OS version below 6 is treated as having no UAC, and the registry is not
            // read.
            if (Environment.OSVersion.Version.Major < 6)
                return false;

            // The 64-bit registry view is opened so that a 32-bit process reads the real policy
            // key and not the redirected WOW6432Node copy.
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (var windowsSystem = key.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", false))
                {
                    // A missing key, a value that is not an int, or 0 all give false. For example,
                    // EnableLUA = 1 gives true.
                    return windowsSystem?.GetValue("EnableLUA", 0) as int? > 0;
                }
            }
        }

        public bool IsElevated()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                // With UAC on, an administrator's filtered token does not count as being in the
                // Administrator role, so this is true only once the process is elevated.
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        public bool ConfirmElevation()
        {
            return ConfirmElevation(false);
        }

        /// <summary>
        /// forceUAC skips only the "already elevated" shortcut. When UAC is unavailable the method
        /// still returns true without starting the helper.
        /// </summary>
        public bool ConfirmElevation(bool forceUAC)
        {
            if (!IsAvailable())
            {
                Logger.Verbose("UAC is not available");
                return true;
            }

            if (IsElevated() && (!forceUAC))
            {
                Logger.Verbose("Current process is already elevated");
                return true;
            }

            // The helper path is resolved against the application's base directory, not the
            // current working directory.
            var binaryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                ProductDefinitions.AdministrativeRightsProvider);

            if (!File.Exists(binaryPath))
            {
                Logger.Error("Administrative rights provider {RightsProvider} not found", binaryPath);
                return false;
            }

            // The helper runs with elevation, so it is started only if its file carries the
            // Dalrotia signature.
            if (!_fileSignatureVerification.IsDalrotiaSigned(binaryPath))
            {
                Logger.Error("This is not a valid Dalrotia file: {RightsProvider}", binaryPath);
                return false;
            }

            // Blocks until the helper exits. The exit code is logged before it is turned into the
            // result.
            var result = ProcessLauncher.StartProcessAndWait(binaryPath, string.Empty, true);
            Logger.Verbose("Administrative rights provider result: {ExitCode}", result);

            // this assumes that 0 == success
            return result == 0;
        }
    }
}
