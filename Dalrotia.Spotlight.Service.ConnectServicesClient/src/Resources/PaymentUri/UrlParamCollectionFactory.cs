/*
 * Builds the query parameters for a payment URL request. Defaults taken from the license come
 * first. Entries under the JSON object's query_filters property are then merged in as filter[name]
 * keys, and entries under query_params as plain keys. A later entry replaces an earlier one with
 * the same key. Entries with an empty key or value are dropped before they become UrlParam
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri;
using Dalrotia.Spotlight.Service.Core.Language;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using JToken = Newtonsoft.Json.Linq.JToken;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    [ExportEx(typeof(IUrlParamCollectionFactory))]
    public class UrlParamCollectionFactory : IUrlParamCollectionFactory
    {
        private readonly ILanguage _language;

        public UrlParamCollectionFactory(ILanguage language)
        {
            _language = language;
        }

        public IReadOnlyCollection<IUrlParam> Create(Maybe<PaymentLicenseDetails> license, JObject json)
        {
            Guard.NotNull(json, nameof(json));

            // The nesting sets the order: defaults, then query_filters, then query_params. Without
            // a license the merge starts from an empty dictionary, so only entries from the JSON
            // appear.
            var urlParams = AppendOrUpdateFromJson(
                     AppendOrUpdateFromJson(
                         license.Match(CreateDefaultFilters, () => new Dictionary<string, string>()),
                         json, "query_filters", "filter[{0}]"),
                     json, "query_params", "{0}")
                 .Select(CreateUrlParam)
                 .GetItemsWithValue()
                 .ToArray();

            return urlParams;
        }

        private IDictionary<string, string> CreateDefaultFilters(PaymentLicenseDetails license)
        {
            // Keys are wrapped as filter[name], so app becomes filter[app]. Any empty value here,
            // such as a missing language, is dropped later by CreateUrlParam and never sent.
            return new[]
                     {
                         ("app", license.App),
                         ("source", "spotlight"),
                         ("language", GetLanguage()),
                         ("runtime", license.Runtime.ToString()),
                         ("no_devices", license.DevicesLimit.ToString()),
                         ("license", license.LicenseId),
                     }.ToDictionary(item => $"filter[{item.Item1}]", item => item.Item2);
        }

        private string GetLanguage()
        {
            // The Match fallback returns an empty string when the chain yields no culture.
            return Dalrotia.Functional.Maybe.Some(_language)
                 .Select(language => language.GetProductCulture())
                 .Select(ToLanguageTag)
                 .Match(some => some, () => string.Empty);
        }

        private static string ToLanguageTag(CultureInfo culture)
        {
            var languageTag = culture.IetfLanguageTag.ToLower();

            // Only these three tags keep their region, so pt-BR becomes pt-br. Every other culture
            // is reduced to its two-letter code, so de-DE becomes de.
            switch (languageTag)
            {
                case "pt-br":
                case "zh-cn":
                case "zh-tw":
                    return languageTag;
                default:
                    return culture.TwoLetterISOLanguageName;
            }
        }

        private static IDictionary<string, string> AppendOrUpdateFromJson(
            IDictionary<string, string> urlParams,
            JObject json,
            string propertyName,
            string keyFormat)
        {
            if (!json.TryGetValue(propertyName, out JToken value))
            {
                return urlParams;
            }

            // Only the direct properties of the named JSON value are read. Each valid pair is
            // written into the dictionary that was passed in, which is changed in place and
            // returned, so existing keys are overwritten.
            return value.Children<JProperty>()
                 .Select(ConvertToKeyValue)
                 .GetItemsWithValue()
                 .Aggregate(urlParams,
                            (dict, keyValue) =>
                            {
                                // keyFormat turns a property name into a key. For example,
                                // filter[{0}] maps app to filter[app], and {0} keeps app as it is.
                                var key = string.Format(keyFormat, keyValue.Item1);
                                dict[key] = keyValue.Item2;
                                return dict;
                            });
        }

        private static Maybe<(string, string)> ConvertToKeyValue(JProperty property)
        {
            var key = property.Name;
            // Nested objects, arrays and null values are skipped. Only booleans, numbers and
            // strings become parameters.
            if (!string.IsNullOrEmpty(key)
                && property.Value is JValue value
                && IsValueTypeAllowed(value.Type)
                && TryGetValue(value, out var val))
            {
                return Maybe.Some((key, val));
            }

            return Maybe<(string, string)>.None;
        }

        private static bool TryGetValue(IConvertible source, out string value)
        {
            // The invariant culture keeps numbers stable, so 1.5 stays 1.5 rather than becoming
            // 1,5 under some locales. JSON booleans come out as True or False.
            value = source.ToString(CultureInfo.InvariantCulture);
            return !string.IsNullOrEmpty(value);
        }

        private static bool IsValueTypeAllowed(JTokenType valueType)
        {
            switch (valueType)
            {
                case JTokenType.Boolean:
                case JTokenType.Float:
                case JTokenType.Integer:
                case JTokenType.String:
                    return true;
                default:
                    return false;
            }
        }

        private static Maybe<IUrlParam> CreateUrlParam(KeyValuePair<string, string> keyValue)
        {
            return string.IsNullOrEmpty(keyValue.Key) || string.IsNullOrEmpty(keyValue.Value)
                ? Maybe<IUrlParam>.None
                : new UrlParam(keyValue.Key, keyValue.Value);
        }
    }
}
