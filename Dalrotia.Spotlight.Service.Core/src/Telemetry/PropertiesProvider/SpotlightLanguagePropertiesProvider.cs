/*
 * Reports the product language's culture name, such as "en-US", as the "Spotlight Language"
 * telemetry property.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Service.Core.Language;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.PropertiesProvider
{
    [ExportEx(typeof(IDynamicPropertiesProvider))]
    public class SpotlightLanguagePropertiesProvider : IDynamicPropertiesProvider
    {
        private readonly ILanguage _language;

        public SpotlightLanguagePropertiesProvider(ILanguage language)
        {
            _language = language;
        }

        /// <summary>
        /// This is an iterator, so the culture is read when the result is enumerated, not when the
        /// method is called.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            yield return new KeyValuePair<string, object>("Spotlight Language", _language.GetProductCulture().Name);
        }
    }
}
