/*
 * Converts CookieInfo objects to and from one line of text of the form "TypeName:json", which the
 * worker scanner and resolver use to pass cookies as text. The constructor collects every class in
 * CookieInfo's own assembly that derives from it, keyed by its short type name. Both directions
 * accept only those types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;
using DryIocAttributes;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    [ExportEx(typeof(ICookieInfoSerializer))]
    internal class CookieInfoSerializer : ICookieInfoSerializer
    {
        private readonly Dictionary<string, Type> _supportedTypes = new Dictionary<string, Type>();

        public CookieInfoSerializer()
        {
            foreach (var type in Assembly.GetAssembly(typeof(CookieInfo)).GetTypes()
                .Where(t => t.IsClass && t.IsSubclassOf(typeof(CookieInfo))))
            {
                // Dictionary.Add throws on a repeated key, so two subclasses with the same short
                // name in that assembly would make construction throw.
                _supportedTypes.Add(type.Name, type);
            }
        }

        public string ToString(CookieInfo input)
        {
            if (!_supportedTypes.ContainsValue(input.GetType()))
            {
                throw new ArgumentException(string.Format("Unsupported type {0}", input.GetType()));
            }

            // For example, a DbCookieInfo becomes "DbCookieInfo:{...}", with the object's JSON
            // after the first colon.
            return input.GetType().Name + ":" + JsonConvert.SerializeObject(input);
        }

        public CookieInfo FromString(string input)
        {
            Guard.NotNullOrWhitespace(input, nameof(input));

            // Splitting at the first colon only keeps the colons inside the JSON, so
            // "DbCookieInfo:{"Domain":"a"}" yields exactly two parts.
            var value = input.Split(new[] {':'}, 2);
            if (value.Length != 2)
            {
                throw new ArgumentException("input is invalid");
            }

            if (!_supportedTypes.ContainsKey(value[0]))
            {
                throw new ArgumentException("Unsupported type " + value[0]);
            }

            return (CookieInfo) JsonConvert.DeserializeObject(value[1], _supportedTypes[value[0]]);
        }
    }
}
