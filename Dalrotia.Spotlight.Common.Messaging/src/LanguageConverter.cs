/*
 * Builds a lowercase language tag from a culture's two-letter language and region codes, and is
 * exported to DryIoc as an ILanguageConverter.
 */
using DryIocAttributes;
using System;
using System.Globalization;

namespace Dalrotia.Spotlight.Common.Messaging
{
    [ExportEx(typeof(ILanguageConverter), IfAlreadyExported.AppendNotKeyed)]
    public class LanguageConverter : ILanguageConverter
    {
        public String ToLanguageTag(CultureInfo language)
        {
            var region = new RegionInfo(language.Name);
            var ISOLanguageName = language.TwoLetterISOLanguageName;
            var ISORegion = region.TwoLetterISORegionName.ToLowerInvariant();
            // The region is appended only when it differs from the language code and the language
            // is not en or ja, so fr-CA gives "fr-ca", fr-FR gives "fr", and en-GB gives "en".
            if (ISOLanguageName != ISORegion && ISOLanguageName != "en" && ISOLanguageName != "ja")
            {
                ISOLanguageName = ISOLanguageName + "-" + ISORegion;
            }
            return ISOLanguageName;
        }
    }
}
