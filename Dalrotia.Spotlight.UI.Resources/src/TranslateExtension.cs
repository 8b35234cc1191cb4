/*
 * A XAML markup extension that binds a property to the translation of a key, so the displayed text
 * follows language changes.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dalrotia.Spotlight.UI.Resources;

public class TranslateExtension : MarkupExtension
{
    public TranslateExtension(string key)
    {
        Key = key;
    }

    [ConstructorArgument("key")]
    public string Key { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // A new TranslationData source is created for each use, and its PropertyChanged on "Value"
        // makes the binding re-read the translated text.
        var binding = new Binding("Value")
        {
            Source = new TranslationData(Key)
        };

        return binding.ProvideValue(serviceProvider);
    }
}
