/*
 * Turns a translation key used in XAML into a binding whose value follows the current language.
 * ProvideValue binds to a new TranslatedResource for the key. That resource resolves the
 * translator from the Prism container and listens to its language-change feed. On each change it
 * raises a change for Value, so the binding reads Translate(key) again.
 */
namespace Dalrotia.Spotlight.Core.Ui.Markup
{
    using System;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Dalrotia.Spotlight.Common.Interface;
    using Prism.Ioc;
    using Prism.Mvvm;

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
            var bindingExpression = new Binding(nameof(TranslatedResource.Value))
            {
                Source = new TranslatedResource(Key),
            };
            return bindingExpression.ProvideValue(serviceProvider);
        }

        private sealed class TranslatedResource : BindableBase, IDisposable
        {
            private readonly string _key;
            private readonly ITranslator _translator;
            private readonly IDisposable _subscription;

            public TranslatedResource(string key)
            {
                _key = key;
                // Resolved when the resource is built, so the container must be ready before any
                // XAML using this extension loads.
                _translator = ContainerLocator.Container.Resolve<ITranslator>();
                // The feed callback holds only a weak reference, so the subscription alone does
                // not keep this object alive. Once the object has been collected, the next
                // language change disposes the subscription.
                var weakSelf = new WeakReference<TranslatedResource>(this);
                IDisposable subscription = null;
                subscription = _translator.LanguageChangeFeed.Subscribe(_ =>
                {
                    if (weakSelf.TryGetTarget(out var self))
                    {
                        self.RaisePropertyChanged(nameof(Value));
                    }
                    else
                    {
                        // Null-conditional because the callback could run before Subscribe has
                        // returned and assigned the variable.
                        subscription?.Dispose();
                    }
                });
                _subscription = subscription;
            }

            public string Value => _translator.Translate(_key);

            public void Dispose()
            {
                _subscription.Dispose();
            }
        }
    }
}
