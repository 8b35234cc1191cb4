/*
 * A weak event manager that forwards the translation manager's LanguageChanged event to listeners
 * without holding strong references to them, so listeners such as per-binding translation objects
 * can still be garbage collected.
 */
using System;
using System.Windows;

namespace Dalrotia.Spotlight.UI.Resources;

public class LanguageChangedEventManager : WeakEventManager
{
    /// <summary>
    /// Creates the manager the first time it is needed and registers it with the base class, so
    /// later lookups return that same registered manager.
    /// </summary>
    private static LanguageChangedEventManager CurrentManager
    {
        get
        {
            var manager = GetCurrentManager(typeof(LanguageChangedEventManager));
            if (manager is not LanguageChangedEventManager currentManager)
            {
                currentManager = new LanguageChangedEventManager();
                SetCurrentManager(typeof(LanguageChangedEventManager), currentManager);
            }

            return currentManager;
        }
    }

    public static void AddListener(TranslationManager source, IWeakEventListener listener) =>
        CurrentManager.ProtectedAddListener(source, listener);

    public static void RemoveListener(TranslationManager source, IWeakEventListener listener) =>
        CurrentManager.ProtectedRemoveListener(source, listener);

    /// <summary>
    /// The base class calls this when the first listener is added for a source, and calls
    /// StopListening when the last one is removed.
    /// </summary>
    protected override void StartListening(object source) =>
        ((TranslationManager)source).LanguageChanged += OnLanguageChanged;

    protected override void StopListening(object source) =>
        ((TranslationManager)source).LanguageChanged -= OnLanguageChanged;

    private void OnLanguageChanged(object sender, EventArgs e) => DeliverEvent(sender, e);
}
