using System.Globalization;

namespace Dalrotia.Spotlight.Service.Core.Language
{
    public static class CultureInfoExtensions
    {
        /// <summary>
        /// The two-letter language code the backend keys languages by, for example "en" for en-US.
        /// </summary>
        public static string GetShortLanguageForBackend(this CultureInfo culture)
        {
            return culture.TwoLetterISOLanguageName;
        }
    }
}
