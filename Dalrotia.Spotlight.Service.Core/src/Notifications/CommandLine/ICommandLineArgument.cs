/*
 * Renders an argument as command-line text, given an optional source of extra parameters.
 */
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;

namespace Dalrotia.Spotlight.Service.Core.Notifications.CommandLine
{
    public interface ICommandLineArgument
    {
        string AsString(IAdditionalParametersProvider additionalParameters);
    }
}
