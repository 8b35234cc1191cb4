/*
 * Contract for parsing an app command string into a command name plus read-only named string
 * options.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Core.Ui.Commands.AppCommands
{
    public interface IAppCommandParameter
    {
        string Command { get; }
        IReadOnlyDictionary<string, string> Options { get; }
    }

    public interface IAppCommandParameterParser
    {
        IAppCommandParameter Parse(string appCommandParameter);
    }
}
