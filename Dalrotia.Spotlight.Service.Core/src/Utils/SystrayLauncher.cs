/*
 * Starts the systray executable in the active user session with no arguments through
 * ProcessLauncherBase, and discards the return value of the launch.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Interface.Utils;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    [ExportEx(typeof(ISystrayLauncher))]
    internal sealed class SystrayLauncher : ProcessLauncherBase, ISystrayLauncher
    {
        public SystrayLauncher(Common.Utils.IImpersonate impersonate)
            : base(impersonate)
        {
        }

        public void StartSystray()
        {
            StartSystray(Array.Empty<CommandLineArgument>());
        }
    }
}
