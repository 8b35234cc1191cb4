/*
 * Contract for translating a key into a given culture and listing the supported cultures.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Dalrotia.Spotlight.Bootstrapper.ProductLabel.Common.Interfaces
{
    public interface ITranslationProvider
    {
        IEnumerable<CultureInfo> Languages { get; }

        string Translate(string key, CultureInfo cultureInfo);
    }
}
