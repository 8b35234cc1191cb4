/*
 * Locates the VPN UI executable in a fixed subfolder of the 32-bit Program Files folder and uses
 * it to report installation, read its product version, and launch it.
 */
using Dalrotia.Functional;
using DryIocAttributes;
using System;
using System.Diagnostics;
using System.IO;

namespace Dalrotia.Spotlight.Common.Utils.Vpn
{
    [ExportEx(typeof(IVpnApp))]
    public class VpnApp : IVpnApp
    {
        private readonly IEnvironment _environment;

        public VpnApp(IEnvironment environment)
        {
            _environment = environment;
        }

        public bool IsInstalled()
        {
            return File.Exists(GetUiPath());
        }

        public Maybe<string> GetVersion()
        {
            if (!IsInstalled())
            {
                return Maybe<string>.None;
            }

            // The version string converts implicitly to a Maybe holding it.
            return FileVersionInfo.GetVersionInfo(GetUiPath()).ProductVersion;
        }

        public bool StartUi(bool startWithSettings = false)
        {
            // Passes "/settingsView" only when asked; any start result other than Success gives
            // false.
            return ExternalApps.StartExternalApp(GetUiPath(), startWithSettings ? "/settingsView" : string.Empty) == ExternalAppStartResult.Success;
        }

        private string GetUiPath()
        {
            return Path.Combine(GetInstallDirectory(), "Dalrotia.WebAppHost.exe");
        }

        private string GetInstallDirectory()
        {
            return Path.Combine(_environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Dalrotia\\VPN");
        }
    }
}
