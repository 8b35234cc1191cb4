/*
 * Builds one command-line token of the form "/Action" or "/Action=parameter", with an optional
 * URL-style query string appended. The constructors that take a parameter reject null or
 * whitespace and any token containing a space, a double quote or a single quote.
 * WithQueryParameters changes and returns the same instance, and ToString renders the final text.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Common.Guards;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Utils.CommandLine
{
    public sealed class CommandLineArgument
    {
        private static readonly string[] ForbiddenCharacters = { " ", "\"", "'" };
        /// <summary>
        /// An empty parsed query gives a collection whose ToString writes URL-encoded pairs such as
        /// "a=1&amp;b=2".
        /// </summary>
        private readonly NameValueCollection _queryParameters = HttpUtility.ParseQueryString(string.Empty);

        private readonly bool _acceptAdditionalParams;
        private readonly string _commandLineArgument;

        public CommandLineArgument(CommandLineActionId commandLineActionId, bool acceptAdditionalParams = false)
        {
            // The enum name is used as is, so no token guard runs on this path.
            _commandLineArgument = $"/{commandLineActionId}";
            _acceptAdditionalParams = acceptAdditionalParams;
        }

        public CommandLineArgument(CommandLineActionId commandLineActionId, string argumentParameter, bool acceptAdditionalParams = false)
            : this(commandLineActionId.ToString(), argumentParameter, acceptAdditionalParams)
        {
        }

        public CommandLineArgument(string commandLineActionId, string argumentParameter, bool acceptAdditionalParams = false)
        {
            GuardToken(commandLineActionId, nameof(commandLineActionId));
            GuardToken(argumentParameter, nameof(argumentParameter));

            // For example, StartAntivirusScan with "quick" becomes "/StartAntivirusScan=quick".
            _commandLineArgument = $"/{commandLineActionId}={argumentParameter}";
            _acceptAdditionalParams = acceptAdditionalParams;
        }

        public CommandLineArgument WithQueryParameters(IAdditionalParametersProvider additionalParameters)
        {
            // Arguments built without acceptAdditionalParams silently ignore any parameters.
            if (!_acceptAdditionalParams)
            {
                return this;
            }

            // A null provider or a null result adds nothing, and Add keeps earlier values for a
            // key that repeats.
            additionalParameters
                ?.GetAdditionalParameters()
                ?.ForEach(kv => _queryParameters.Add(kv.Key, kv.Value));

            return this;
        }

        /// <summary>
        /// Lets enum values be passed straight into the launchers' params arrays of arguments.
        /// </summary>
        public static implicit operator CommandLineArgument(CommandLineActionId action)
        {
            return new CommandLineArgument(action);
        }

        public override string ToString()
        {
            // A query is appended only when parameters were added, as in "/Activate?lang=en".
            return _queryParameters.Count > 0
                ? $"{_commandLineArgument}?{_queryParameters}"
                : _commandLineArgument;
        }

        private static void GuardToken(string token, string tokenName)
        {
            Guard.NotNullOrWhitespace(token, tokenName);

            // Collects every forbidden character present, so "a b'c" reports both the space and
            // the single quote.
            var invalidChars = ForbiddenCharacters.Where(token.Contains).ToArray();
            if (!invalidChars.Any()) return;

            throw new ArgumentException($@"""{token}"" contains forbidden characters: {string.Join(", ", invalidChars)} ", tokenName);
        }
    }
}
