/*
 * Names the supported command-line arguments and defines how to query them: the logon and
 * after-install flags, parameter values with a fallback default, and the requested command-line
 * actions.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public enum CommandLineArg
    {
        source,
        systrayIconIdentifier,
        sourceVariant,
        showAfterInstallPage,
        shownAtLogon
    }

    public interface ICommandLineArgs
    {
        bool IsShowAfterInstallPage();
        bool IsShownAtLogon();
        string GetParameterValue(CommandLineArg parameterName, string defaultValue);
        CommandLineActionId[] GetActions();
    }
}
