/*
 * Wraps an IETF language tag together with a translator to give the language's display name.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public class Language
    {
        private readonly ITranslator _translation;

        public Language(string ietfLanguageTag, ITranslator translation)
        {
            _translation = translation;
            IetfLanguageTag = ietfLanguageTag;
        }

        public string IetfLanguageTag { get; }

        /// <summary>
        /// The translated key is built from the tag with hyphens turned into underscores, e.g.
        /// "pt-BR" gives "NativeLanguageName_pt_BR".
        /// </summary>
        public string DisplayText => _translation.Translate($"NativeLanguageName_{IetfLanguageTag.Replace('-', '_')}");
    }
}
