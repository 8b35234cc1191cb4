/*
 * Pairs a command name with a JSON object of parameters; JsonProperty lets Json.NET set both
 * through their private setters. GetParameter returns a parameter's text, or None when Parameters
 * is null or lacks the key.
 */
using System;
using Dalrotia.Functional;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    public class NotificationAction
    {
        /// <summary>
        /// Starts with an empty parameter object, so every lookup returns None instead of failing
        /// on null.
        /// </summary>
        public NotificationAction(string command) : this(command, new JObject())
        {
        }

        public NotificationAction(string command, JObject parameters)
        {
            Command = command;
            Parameters = parameters;
        }

        private NotificationAction()
        {
        }

        /// <summary>
        ///     Name of the command to execute.
        /// </summary>
        [JsonProperty]
        public string Command { get; private set; }

        /// <summary>
        ///     Object containing additional parameters to be passed to the command.
        /// </summary>
        [JsonProperty]
        public JObject Parameters { get; private set; }

        public Maybe<string> GetParameter(string parameterName)
        {
            if (!HasParameter(parameterName))
            {
                return Maybe<string>.None;
            }

            // String tokens give their raw text and nested objects their JSON text; a present key
            // always yields a value, empty for a null result.
            var value = Parameters[parameterName]?.ToString() ?? String.Empty;

            return value;
        }

        public override string ToString()
        {
            // Parameters can be null when null was passed in or left unset, so the text falls back
            // to N/A.
            var parameters = Parameters?.ToString() ?? "N/A";

            return "Command: " + Command + ", Parameters: " + parameters;
        }

        private bool HasParameter(string parameterName)
        {
            return Parameters != null && Parameters.ContainsKey(parameterName);
        }
    }
}
