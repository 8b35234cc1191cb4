/*
 * Holds the current UI language and translates keys through a provider chosen at construction. The
 * constructor obtains the provider first, then reads the stored language, maps it to a supported
 * one, and applies it. Changing the language updates the calling thread's UI culture, optionally
 * writes the language to storage, and raises LanguageChanged, which LanguageChangeFeed also
 * exposes as an observable. Translate re-applies the current language to whichever thread calls
 * it. TranslatePlural picks the singular or plural key before formatting the count into the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIoc;
using Serilog;
using ILogger = Serilog.ILogger;

namespace Dalrotia.Spotlight.UI.Resources;

public class TranslationManager : ITranslationManager, ITranslator
{
    private static TranslationManager? _translationManager;
    private readonly CultureInfo _defaultLanguage = new("en-US");
    private readonly ILanguageStorage _languageStorage;
    private readonly ILogger _logger = LoggerFactory.GetLogger<TranslationManager>();

    private readonly ITranslationProvider _translationProvider;

    internal TranslationManager(ILanguageStorage languageStorage)
    {
        // Publish().RefCount() keeps one shared subscription to LanguageChanged while at least one
        // observer is subscribed.
        LanguageChangeFeed = Observable.FromEventPattern(this, nameof(LanguageChanged))
            .Select(_ => Unit.Default)
            .Publish()
            .RefCount();

        // The provider and storage must be set before SetupLanguageFromStorage runs, because that
        // call reads Languages and writes back to storage.
        _translationProvider = GetTranslationProvider();

        _languageStorage = languageStorage;

        SetupLanguageFromStorage();
    }

    public event EventHandler? LanguageChanged;

    public IObservable<Unit> LanguageChangeFeed { get; }

    public IEnumerable<CultureInfo> Languages => _translationProvider.Languages;

    public static IContainer? Container { get; set; }

    /// <summary>
    /// Instance and ServiceInstance share one field, so whichever is read first fixes the storage
    /// type for both.
    /// </summary>
    public static TranslationManager Instance => _translationManager ??= new TranslationManager(new UiLanguageStorage());

    public static TranslationManager ServiceInstance => _translationManager ??= new TranslationManager(new ServiceLanguageStorage());

    public CultureInfo? CurrentLanguage { get; private set; }

    public void SetCurrentLanguage(CultureInfo? cultureInfo, bool storeLanguage = true)
    {
        cultureInfo = GetSupportedLanguage(cultureInfo);

        // Applying the same culture again changes nothing and raises no event.
        if (Equals(cultureInfo, CurrentLanguage) == false)
        {
            CurrentLanguage = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            if (storeLanguage) _languageStorage.CreateUserSetting(cultureInfo);

            LanguageChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public string TranslatePlural(string key, long count)
    {
        return TranslateFormat(PluralMapping.Instance.GetPluralizedKey(key, count), count);
    }

    public string Translate(string key)
    {
        // The language set earlier applies only to the thread that set it, so any other thread
        // that translates gets its UI culture aligned here before lookup.
        if (CurrentLanguage is not null && CurrentLanguage.Name != Thread.CurrentThread.CurrentUICulture.Name)
            Thread.CurrentThread.CurrentUICulture = CurrentLanguage;

        var result = _translationProvider.Translate(key);
        if (result is not null)
        {
            return result;
        }

        // A missing key is logged and shown wrapped in exclamation marks, for example "!Foo!".
        _logger.Error("Failed to translate key \"{Key}\"", key);
        return $"!{key}!";
    }

    public string TranslateFormat(string key, params object[] args)
    {
        // Placeholders are filled using the current UI culture. For example, a count of 3 fills
        // {0} in the chosen pluralized text.
        return string.Format(CultureInfo.CurrentUICulture, Translate(key), args);
    }

    public CultureInfo GetSupportedLanguage(CultureInfo? culture)
    {
        if (culture is null)
        {
            _logger.Warning("Could not set language. Language from current threat is used.");
            culture = Thread.CurrentThread.CurrentUICulture;
        }

        // An exact culture match wins first, then the first culture with the same two-letter
        // language. For example, "de-AT" falls back to a supported "de-DE". If nothing matches,
        // en-US is used.
        return Languages.FirstOrDefault(l => l.Equals(culture)) ??
               Languages.FirstOrDefault(l =>
                   l.TwoLetterISOLanguageName.Equals(culture.TwoLetterISOLanguageName,
                       StringComparison.InvariantCultureIgnoreCase)) ??
               _defaultLanguage;
    }

    public bool ContainsKey(string key) => _translationProvider.KeyExists(key);

    private void SetupLanguageFromStorage()
    {
        var deviceLanguage = _languageStorage.ReadUserSetting();

        CultureInfo selectedLanguage;

        if (deviceLanguage != null)
        {
            selectedLanguage = GetSupportedLanguage(deviceLanguage);
            // If the stored language was replaced by a supported one, the replacement is written
            // back so the next read finds it directly.
            if (selectedLanguage.IetfLanguageTag != deviceLanguage.IetfLanguageTag)
                _languageStorage.CreateUserSetting(selectedLanguage);
        }
        else
        {
            deviceLanguage = _languageStorage.ReadDeviceSetting();

            selectedLanguage = GetSupportedLanguage(deviceLanguage);
            if (selectedLanguage.IetfLanguageTag != deviceLanguage?.IetfLanguageTag)
                _languageStorage.CreateDeviceSetting(selectedLanguage);
        }

        // Passing false avoids writing the user setting again, since it was already handled above.
        SetCurrentLanguage(selectedLanguage, false);
    }

    private static ITranslationProvider GetTranslationProvider()
    {
        // A factory registered in the container is preferred. Otherwise the assembly named
        // "ProductLabel" is loaded, and its first class implementing the factory interface is
        // created via its parameterless constructor; First throws if there is no such class.
        if (Container is not null && Container.IsRegistered<ITranslationProviderFactory>())
        {
            return Container.Resolve<ITranslationProviderFactory>().Create();
        }

        var factoryType = AppDomain.CurrentDomain
            .Load(Path.GetFileNameWithoutExtension("ProductLabel.dll"))
            .GetTypes()
            .Where(x => typeof(ITranslationProviderFactory).IsAssignableFrom(x) && x.IsClass)
            .First();

        var factory = (ITranslationProviderFactory)Activator.CreateInstance(factoryType);

        // Registering the created factory lets later instances resolve it from the container
        // instead of scanning the assembly again.
        Container?.RegisterInstance(typeof(ITranslationProviderFactory), factory);

        return factory.Create();
    }
}
