/*
 * Builds full paths for a fixed set of endpoint protection executables under the Program Files
 * folder. The crash collector matches these paths against the application paths of crash entries.
 */
using System;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    [ExportEx(typeof(IEppInformationProvider))]
    internal class EppInformationProvider : IEppInformationProvider
    {
        private IEnvironment _environment;

        private readonly string[] _eppExecutablesNames =
        {
            "endpointprotection.exe",
            "firewall.tools.exe",
            "launchelevated.exe",
            "rtp_setup.exe",
            "SentryEye.exe",
            "SentryProtection.exe",
            "unins000.exe",
            "wsc_agent.exe",
            "wsc_agent_enroll.exe",
            "wsc_agent_legacy.exe",
            "wsc_agent_legacy_enroll.exe",
            "wsc_remediation.exe",
        };
        private readonly string _eppRelativeFolder = @"Dalrotia\Endpoint Protection SDK";

        public EppInformationProvider(IEnvironment environment)
        {
            _environment = environment;
        }

        public string[] GetEppExecutablesPaths()
        {
            // Produces paths such as "<Program Files>\Dalrotia\Endpoint Protection
            // SDK\wsc_agent.exe".
            return _eppExecutablesNames.Select(x => Path.Combine(GetEppFolder(), _eppRelativeFolder + $"\\{x}")).ToArray();
        }

        private string GetEppFolder()
        {
            // On a 64-bit OS the ProgramW6432 variable is read because it names the 64-bit Program
            // Files folder even when read from a 32-bit process. Otherwise the ProgramFiles
            // special folder is used.
            return _environment.Is64BitOperatingSystem ? _environment.GetEnvironmentVariable("ProgramW6432") : _environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        }
    }
}
