/*
 * Locates and launches the System Speedup desktop application. The install folder is read from the
 * registry once, on first use, and joined with the executable name, and IsInstalled checks that
 * this file exists. Start first refuses to launch when the application appears to run in another
 * user session. Otherwise it starts the file with the given parameter. Either failure shows an
 * error box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;
using ExternalApps = Dalrotia.Spotlight.Common.Utils.ExternalApps;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup
{
    [ExportEx(typeof(ISpeedupApp))]
    public class SpeedupApp : ISpeedupApp
    {
        private const string Executable = "Dalrotia.SystemSpeedup.UI.Application.exe";
        private const string Mutex = "Dalrotia.SystemSpeedup.UI.Application";
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(SpeedupApp), Component.Default);

        private readonly IRegistryServiceBase _registry;
        private readonly Common.Interfaces.IMessageBox _messageBox;
        /// <summary>
        /// Built lazily, so the registry is read only when IsInstalled or Start first needs the
        /// path.
        /// </summary>
        private readonly Lazy<string> _installPath;

        public SpeedupApp(IRegistryServiceBase registry, Common.Interfaces.IMessageBox messageBox)
        {
            _registry = registry;
            _messageBox = messageBox;
            _installPath = new Lazy<string>(GetInstallPath);
        }

        /// <summary>
        /// With no registry value the path is the bare executable name, which File.Exists resolves
        /// against the current directory.
        /// </summary>
        public bool IsInstalled => File.Exists(InstallPath);
        private string InstallPath => _installPath.Value;

        public void Start(string parameter)
        {
            if (IsRunningInOtherUserSession())
            {
                _messageBox.ShowError("", "");
                return;
            }

            // Any result other than Success, including a missing executable, ends in the error
            // box.
            if (ExternalApps.StartExternalApp(InstallPath, parameter) !=
                ExternalAppStartResult.Success)
            {
                _messageBox.ShowError("", "");
            }
        }

        /// <summary>
        /// A copy in the caller's own session is not a conflict. Otherwise an existing global mutex
        /// of that name is taken to mean a copy runs in some other session.
        /// </summary>
        private static bool IsRunningInOtherUserSession()
        {
            try
            {
                var currentSessionId = Process.GetCurrentProcess().SessionId;
                // The process name is the executable name without its ".exe" extension.
                if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Executable)).Any(p => p.SessionId == currentSessionId))
                {
                    Logger.Debug("System Speedup is running in current users session");
                    return false;
                }

                // The Global\ prefix makes the lookup span all sessions, not only the current one.
                if (!System.Threading.Mutex.TryOpenExisting($"Global\\{Mutex}", out var mutex))
                {
                    Logger.Debug("System Speedup is not running in any user session");
                    return false;
                }

                Logger.Information("System Speedup is already running in another user session");
                // The handle only serves as a presence test, so it is released at once.
                mutex.Dispose();
                return true;
            }
            catch (Exception exception)
            {
                // A failed check counts as not running elsewhere, so Start still attempts the
                // launch.
                Logger.Error(exception, "Failed to check if System Speedup is running");
                return false;
            }
        }

        private string GetInstallPath()
        {
            var value = _registry.GetValue(new RegistryValueArgs
            {
                Key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Dalrotia\\Speedup\\General",
                ValueName = "Path"
            });

            // For example, a registry Path of C:\Apps\Speedup yields C:\Apps\Speedup plus the
            // executable name, and a missing value yields just the executable name.
            return Path.Combine(value.ContainsValue ? value.Data.ToString() : string.Empty, Executable);
        }
    }
}
