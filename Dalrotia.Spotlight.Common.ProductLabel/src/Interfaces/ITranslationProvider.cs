/*
 * Contract that BaseTranslationProvider implements: supported cultures, key lookup and key check,
 * plus a factory interface whose Create returns a provider.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public interface ITranslationProvider
    {
        IEnumerable<CultureInfo> Languages { get; }
        string Translate(string key);
        bool KeyExists(string key);
    }

    public interface ITranslationProviderFactory
    {
        ITranslationProvider Create();
    }
}
