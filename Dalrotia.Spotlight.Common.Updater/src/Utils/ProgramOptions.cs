/*
 * Parses the command line once at construction, skipping the executable path, into a run mode and
 * a skip-version-check flag.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.Utils
{
    [ExportEx(typeof(IProgramOptions))]
    internal sealed class ProgramOptions : IProgramOptions
    {
        public ProgramOptions(IEnvironment environment)
        {
            var args = environment.GetCommandLineArgs().Skip(1).ToArray();
            LoadFromArgs(args);
        }

        public UpdaterRunMode RunMode { get; private set; }
        public bool SkipVersionCheck { get; private set; }

        public void LoadFromArgs(string[] args)
        {
            // Leading dashes and slashes are stripped and matching ignores case, so
            // "--skipversioncheck" and "/SkipVersionCheck" both set the flag. If several run modes
            // appear, the last one wins, and unknown arguments are ignored. Enum.TryParse also
            // accepts numeric text, so an argument such as "1" sets the mode with that underlying
            // value.
            foreach (var arg in args.Select(arg => arg.TrimStart('-', '/')))
            {
                if (Enum.TryParse(arg, true, out UpdaterRunMode runMode))
                {
                    RunMode = runMode;
                }

                if (nameof(SkipVersionCheck).Equals(arg, StringComparison.OrdinalIgnoreCase))
                {
                    SkipVersionCheck = true;
                }
            }
        }
    }
}
