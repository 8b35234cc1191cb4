/*
 * Holds one breadcrumb entry for navigation: a view key, a navigation command, a proxy view model
 * and a hook to run before navigating. Its display title is either set explicitly or translated
 * from a localization id. Changes are raised through INotifyPropertyChanged so bindings refresh,
 * and the translation manager (injected, or the shared instance) triggers a Title refresh whenever
 * the language changes.
 */
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public class BreadCrumbItem : INotifyPropertyChanged
    {
        private readonly ITranslationManager _translationManager;
        private string _title;
        private string _locId;

        public BreadCrumbItem(ITranslationManager translationManager = null)
        {
            _translationManager = translationManager ?? TranslationManager.Instance;
            // Only Title depends on the language, so only Title is re-announced, and bound views
            // then read it again through the translation manager.
            _translationManager.LanguageChanged += (sender, args) => { FirePropertyChanged(nameof(Title)); };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool CanNavigateTo { get; set; }

        public string LocId
        {
            get { return _locId; }
            set
            {
                _locId = value;
                FirePropertyChanged(nameof(LocId));
                // Title is raised too, because a breadcrumb without an explicit title shows the
                // translation of this id.
                FirePropertyChanged(nameof(Title));
            }
        }

        public string Title
        {
            // An explicit title wins. Only while it is null is the localization id translated.
            get { return _title ?? _translationManager?.Translate(LocId); }
            set
            {
                _title = value;
                FirePropertyChanged(nameof(Title));
            }
        }

        public string ViewKey { get; set; }
        public ICommand NavigationCommand { get; set; }
        public ProxyViewModel ProxyVm { get; set; }
        /// <summary>
        /// Defaults to a no-op, so callers can invoke it without a null check.
        /// </summary>
        public Action BeforeNavigation { get; set; } = () =>
        {
        };

        protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
