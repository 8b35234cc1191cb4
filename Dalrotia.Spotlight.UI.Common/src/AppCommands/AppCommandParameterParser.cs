using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.AppCommands;

[ExportEx(typeof(IAppCommandParameterParser))]
internal class AppCommandParameterParser : IAppCommandParameterParser
{
    /// <summary>
    /// Parses command from the command line using the format called "param".
    /// </summary>
    public IAppCommandParameter Parse(string appCommandParameter)
    {
        // Null or empty input is rejected before splitting.
        Guard.NotNullOrEmpty(appCommandParameter, nameof(appCommandParameter));

        // Splits at the first '?' only, so a '?' inside the query stays part of the query.
        // "scan?mode=full" gives command "scan" and options { mode: "full" }.
        var parts = appCommandParameter.Split(new[] { '?' }, 2);
        string command = parts[0];
        // With no '?', the query is empty and Options ends up an empty dictionary.
        var queryParameters = HttpUtility.ParseQueryString(parts.ElementAtOrDefault(1) ?? string.Empty);
        // HttpUtility joins repeated keys with commas, so "a=1&a=2" gives "1,2". A bare value with
        // no '=' is stored under a null key, and entries under a null key are skipped.
        var optionsDictionary = queryParameters.AllKeys.Where(k => k != null).ToDictionary(k => k!, k => queryParameters[k]!);

        return new AppCommandParameter(command, optionsDictionary);
    }

    private class AppCommandParameter : IAppCommandParameter
    {
        public AppCommandParameter(string command, IReadOnlyDictionary<string, string> options)
        {
            Command = command;
            Options = options;
        }

        public string Command { get; }
        public IReadOnlyDictionary<string, string> Options { get; }
    }
}
