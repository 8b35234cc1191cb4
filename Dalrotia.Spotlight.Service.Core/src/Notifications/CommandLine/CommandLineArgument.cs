/*
 * Builds a command-line switch of the form "/" plus the action id, optionally followed by "=" and
 * a parameter value. When enabled, it also appends extra key/value pairs as a URL-encoded query
 * string after "?". The switch text is fixed at construction, so AsString only decides whether to
 * add the query.
 */
using System;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;

namespace Dalrotia.Spotlight.Service.Core.Notifications.CommandLine
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class CommandLineArgument : ICommandLineArgument
    {
        private readonly bool _acceptAdditionalParams;
        private readonly string _commandLineArgument;

        public CommandLineArgument(CommandLineActionId commandLineActionId, bool acceptAdditionalParams = false)
        {
            _commandLineArgument = $"/{commandLineActionId}";
            _acceptAdditionalParams = acceptAdditionalParams;
        }

        public CommandLineArgument(CommandLineActionId commandLineActionId, string argumentParameter, bool acceptAdditionalParams = false)
        {
            Guard.NotNullOrWhitespace(argumentParameter, nameof(argumentParameter));
            // This check looks only for the space character, so other whitespace inside the value
            // is not rejected here.
            ThrowIfContainsWhitespace(argumentParameter, nameof(argumentParameter));

            _commandLineArgument = $"/{commandLineActionId}={argumentParameter}";
            _acceptAdditionalParams = acceptAdditionalParams;
        }

        public string AsString(IAdditionalParametersProvider additionalParameters)
        {
            if (!_acceptAdditionalParams)
            {
                return _commandLineArgument;
            }

            // Parsing an empty string gives an empty collection whose ToString URL-encodes the
            // pairs and joins them with "&". For example, pairs a=1 and b="x y" produce the switch
            // followed by "?a=1&b=x+y".
            var query = System.Web.HttpUtility.ParseQueryString(string.Empty);
            additionalParameters?.GetAdditionalParameters()?.ForEach(kv => query.Add(kv.Key, kv.Value));
            // If the provider or its dictionary is null or empty, the bare switch is returned with
            // no trailing "?".
            if (query.Count <= 0)
            {
                return _commandLineArgument;
            }

            return $"{_commandLineArgument}?{query}";
        }

        public override string ToString()
        {
            return _commandLineArgument;
        }

        private static void ThrowIfContainsWhitespace(string value, string paramName)
        {
            if (value.Contains(" "))
            {
                throw new ArgumentException($"Parameter contains whitespace \"{value}\"", paramName);
            }
        }
    }
}
