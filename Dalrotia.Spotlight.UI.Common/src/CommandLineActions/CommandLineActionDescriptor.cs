using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.CommandLine;

namespace Dalrotia.Spotlight.UI.Common.CommandLineActions
{
    /// <summary>
    /// One action asked for on a command line, written "/ActionName" or "/ActionName=parameter".
    /// The name is matched without regard to case; the parameter is everything after the first
    /// '=', a "?query" included, and null when there is no '='.
    /// </summary>
    public sealed class CommandLineActionDescriptor
    {
        public CommandLineActionDescriptor(CommandLineActionId commandLineActionId, string parameter)
        {
            CommandLineActionId = commandLineActionId;
            Parameter = parameter;
        }

        public CommandLineActionId CommandLineActionId { get; }

        public string Parameter { get; }

        /// <summary>
        /// Arguments that are no action switch (the program path, unknown names) are skipped.
        /// </summary>
        public static IEnumerable<CommandLineActionDescriptor> FromArguments(IEnumerable<string> arguments)
        {
            return arguments.Select(Parse).Where(descriptor => descriptor != null).ToArray();
        }

        /// <summary>
        /// A message forwarded by another instance holds its arguments separated by spaces; an
        /// argument itself never contains one.
        /// </summary>
        public static IEnumerable<CommandLineActionDescriptor> FromMessage(string message)
        {
            return FromArguments(message.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private static CommandLineActionDescriptor Parse(string argument)
        {
            if (!argument.StartsWith("/"))
            {
                return null;
            }

            var separator = argument.IndexOf('=');
            var name = separator < 0 ? argument.Substring(1) : argument.Substring(1, separator - 1);
            var parameter = separator < 0 ? null : argument.Substring(separator + 1);

            var actionName = Enum.GetNames(typeof(CommandLineActionId))
                                 .FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));

            return actionName == null
                ? null
                : new CommandLineActionDescriptor((CommandLineActionId)Enum.Parse(typeof(CommandLineActionId), actionName), parameter);
        }
    }
}
