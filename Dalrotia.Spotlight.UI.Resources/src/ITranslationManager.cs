/*
 * Extends ITranslator with a language list, a LanguageChanged event, a way to map a culture to a
 * supported one, and a setter whose storeLanguage flag defaults to true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.UI.Resources
{
    public interface ITranslationManager : ITranslator
    {
        event EventHandler LanguageChanged;

        IEnumerable<CultureInfo> Languages { get; }

        void SetCurrentLanguage(CultureInfo cultureInfo, bool storeLanguage = true);

        CultureInfo GetSupportedLanguage(CultureInfo culture);
    }
}
