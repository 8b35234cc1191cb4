/*
 * Answers questions about the process command line: whether a flag is present, the value of a
 * "/name=value" parameter, and the list of command-line actions. The arguments are fetched from
 * the environment once, lazily on first use, and cached for every later call.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using DryIocAttributes;
using System.ComponentModel.Composition;
using System;
using System.Linq;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [Export(typeof(ICommandLineArgs))]
    public class CommandLineArgs : ICommandLineArgs
    {
        private readonly Lazy<string[]> _commandLineArgs;

        public CommandLineArgs(IEnvironment environment)
        {
            _commandLineArgs = new Lazy<string[]>(environment.GetCommandLineArgs);
        }

        private string[] CommandLineArguments => _commandLineArgs.Value;

        public bool IsShowAfterInstallPage()
        {
            // This is an exact, case-sensitive match of a whole argument, unlike the
            // case-insensitive prefix match in GetParameterValue.
            return CommandLineArguments.Contains($"/{CommandLineArg.showAfterInstallPage}");
        }

        public bool IsShownAtLogon()
        {
            return CommandLineArguments.Contains($"/{CommandLineArg.shownAtLogon}");
        }

        public string GetParameterValue(CommandLineArg parameterName, string defaultValue)
        {
            // Matches the prefix without regard to case, then rejoins everything after the first
            // '=' so values that contain '=' survive. For example, "/x=a=b" yields "a=b". When
            // several arguments match, the first one wins.
            var value = CommandLineArguments.Where(arg => arg.StartsWith($"/{parameterName}=", StringComparison.InvariantCultureIgnoreCase))
                                                .Select(arg => string.Join("=", arg.Split('=').Skip(1)))
                                                .FirstOrDefault();
            // The default is used only when no argument matches. "/x=" with nothing after it
            // yields an empty string, not the default.
            return value ?? defaultValue;
        }

        public CommandLineActionId[] GetActions()
        {
            var arguments = CommandLineArguments;
            var actions = CommandLineActionDescriptor.FromArguments(arguments);

            return actions.Select(x => x.CommandLineActionId).ToArray();
        }
    }
}
