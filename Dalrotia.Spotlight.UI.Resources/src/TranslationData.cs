/*
 * A binding source for a single translation key. It subscribes weakly to language changes on
 * TranslationManager.Instance and raises PropertyChanged for Value when the language changes, so
 * bound text re-translates itself.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Dalrotia.Spotlight.UI.Resources;

public class TranslationData : IWeakEventListener, INotifyPropertyChanged
{
    private readonly string _key;

    public TranslationData(string key)
    {
        _key = key;

        LanguageChangedEventManager.AddListener(TranslationManager.Instance, this);
    }

    /// <summary>
    /// Value is translated again on every read, so it always reflects the current language.
    /// </summary>
    public object Value => TranslationManager.Instance.Translate(_key);

    ~TranslationData()
    {
        LanguageChangedEventManager.RemoveListener(TranslationManager.Instance, this);
    }

    /// <summary>
    /// Returns true only for events from LanguageChangedEventManager, which tells the weak event
    /// manager that the event was handled.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
        if (managerType == typeof(LanguageChangedEventManager))
        {
            OnLanguageChanged(sender, e);

            return true;
        }

        return false;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnLanguageChanged(object sender, EventArgs e) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
}
