/*
 * Registered with the container as ICommandLineArgumentFactory, this class passes each call
 * straight to the matching CommandLineArgument constructor. Callers can then build arguments
 * without referencing the internal class, and an invalid parameter value still throws
 * ArgumentException from that constructor.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications.CommandLine
{
    [ExportEx(typeof(ICommandLineArgumentFactory))]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class CommandLineArgumentFactory : ICommandLineArgumentFactory
    {
        public ICommandLineArgument Create(CommandLineActionId commandLineActionId, bool acceptAdditionalParameters = false)
        {
            return new CommandLineArgument(commandLineActionId, acceptAdditionalParameters);
        }

        public ICommandLineArgument Create(CommandLineActionId commandLineActionId, string parameter, bool acceptAdditionalParameters = false)
        {
            return new CommandLineArgument(commandLineActionId, parameter, acceptAdditionalParameters);
        }
    }
}
