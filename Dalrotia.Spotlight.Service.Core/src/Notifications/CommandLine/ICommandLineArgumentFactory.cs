/*
 * Creates command-line arguments for an action id, either as a bare switch or with an "=parameter"
 * value, optionally accepting extra query parameters.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;

namespace Dalrotia.Spotlight.Service.Core.Notifications.CommandLine
{
    public interface ICommandLineArgumentFactory
    {
        ICommandLineArgument Create(CommandLineActionId commandLineActionId, bool acceptAdditionalParameters = false);
        ICommandLineArgument Create(CommandLineActionId commandLineActionId, string parameter, bool acceptAdditionalParameters = false);
    }
}
