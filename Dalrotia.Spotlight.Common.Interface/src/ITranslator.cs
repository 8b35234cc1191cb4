/*
 * Localizes strings by key, with format and plural variants, reports the current CultureInfo, and
 * signals language switches through an IObservable<Unit> feed.
 */
using System;
using System.Globalization;
using System.Reactive;

namespace Dalrotia.Spotlight.Common.Interface
{
    public interface ITranslator
    {
        CultureInfo CurrentLanguage { get; }
        IObservable<Unit> LanguageChangeFeed { get; }
        string Translate(string key);
        string TranslateFormat(string key, params object[] args);
        string TranslatePlural(string key, long count);
        bool ContainsKey(string key);
    }
}
