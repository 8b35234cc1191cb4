/*
 * Reads named values from an operation's parameter list. A parameter counts only if its DataType
 * is "string" and its Name matches exactly. Every reader filters through Convert and then applies
 * a converter to the raw text. The plain getters need exactly one match and throw otherwise. The
 * OrDefault getters return null when nothing matches, but still throw on duplicates.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dalrotia.Common.Guards;
    using Dalrotia.Oxygen.Ncp.Commands;

    using Newtonsoft.Json.Linq;

    internal static class OperationParameterExtensions
    {
        /// <summary>
        /// True when at least one parameter has this name and the "string" data type. A null or
        /// empty value still counts as present.
        /// </summary>
        public static bool HasValue(this IEnumerable<OperationParameter> parameters, string name)
        {
            return parameters.Any(
                x => x.Name == name
                     && x.DataType == "string");
        }

        public static string GetString(this IEnumerable<OperationParameter> parameters, string name)
        {
            return parameters.GetValue(
                name,
                value => value);
        }

        /// <summary>
        /// Guard throws when the single matching value is null, empty or whitespace, naming the
        /// parameter.
        /// </summary>
        public static string GetNonEmptyString(this IEnumerable<OperationParameter> parameters, string name)
        {
            return parameters.GetValue(
                name,
                value => Guard.NotNullOrWhitespace(value, name));
        }

        public static string GetStringOrDefault(this IEnumerable<OperationParameter> parameters, string name)
        {
            return parameters.GetValueOrDefault(
                name,
                value => value);
        }

        /// <summary>
        /// Unescape runs first, so this accepts both a JSON object and an object wrapped in a JSON
        /// string literal.
        /// </summary>
        public static JObject GetJObject(this IEnumerable<OperationParameter> parameters, string name)
        {
            return parameters.GetValue(
                name,
                value => JObject.Parse(value.Unescape()));
        }

        public static JObject GetJObjectOrDefault(this IEnumerable<OperationParameter> parameters, string name)
        {
            return parameters.GetValueOrDefault(
                name,
                value => JObject.Parse(value.Unescape()));
        }

        /// <summary>
        /// int.Parse uses the current culture and throws FormatException on non-numeric text such
        /// as "ten".
        /// </summary>
        public static int GetInt(this IEnumerable<OperationParameter> parameters, string name)
        {
            return parameters.GetValue(
                name,
                int.Parse);
        }

        /// <summary>
        /// Single throws InvalidOperationException when no parameter matches or when more than one
        /// does.
        /// </summary>
        public static T GetValue<T>(this IEnumerable<OperationParameter> parameters, string name, Func<string, T> valueConverter)
        {
            return parameters.Convert(name, valueConverter).Single();
        }

        /// <summary>
        /// When nothing matches, the converter never runs and default(T) is returned. Two or more
        /// matches still throw.
        /// </summary>
        private static T GetValueOrDefault<T>(this IEnumerable<OperationParameter> parameters, string name, Func<string, T> valueConverter)
        {
            return parameters.Convert(name, valueConverter).SingleOrDefault();
        }

        /// <summary>
        /// The sequence is lazy, so each converter runs only when Single or SingleOrDefault
        /// enumerates it.
        /// </summary>
        private static IEnumerable<T> Convert<T>(
            this IEnumerable<OperationParameter> parameters,
            string name,
            Func<string, T> valueConverter)
        {
            return parameters.Where(p => p.DataType == "string" && p.Name == name)
                .Select(p => valueConverter(p.Value));
        }

        /// <summary>
        /// Parses the text and writes it back. A JSON string token yields its unquoted content, so
        /// a quoted object becomes plain object text, while an object token yields its JSON text
        /// unchanged in meaning.
        /// </summary>
        private static string Unescape(this string escapedJson)
        {
            return JToken.Parse(escapedJson).ToString();
        }
    }
}
