/*
 * Starts the main UI or systray executable in the active user session through IImpersonate by
 * running cmd.exe with "start". Every argument is wrapped in double quotes, and the value returned
 * by StartInActiveSession is passed back to the caller.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;
using System;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    public abstract class ProcessLauncherBase
    {
        private readonly IImpersonate _impersonate;

        protected ProcessLauncherBase(IImpersonate impersonate)
        {
            _impersonate = impersonate;
        }

        protected int StartMainUi(params CommandLineArgument[] args)
        {
            return StartProcess(ProductDefinitions.MainUiPath, args);
        }

        protected int StartSystray(params CommandLineArgument[] args)
        {
            return StartProcess(ProductDefinitions.SystrayPath, args);
        }

        private int StartProcess(string filePath, params CommandLineArgument[] args)
        {
            var argumentString = string.Join(" ", args.Select(arg => $"\"{arg}\""));
            // For example, "/Activate" gives /c start "" "path" "/Activate", where the empty "" is
            // the window title for start, so the quoted path is not taken as the title.
            var arguments = $"/c start \"\" \"{filePath}\" {argumentString}";

            var cmdPath = Path.Combine(Environment.SystemDirectory, "cmd.exe");
            return _impersonate.StartInActiveSession(cmdPath, arguments, true);
        }
    }
}
