/*
 * Localized text item. Titles and descriptions are stored as localization ids and translated on
 * every read, and a language change raises notifications for both so bound text refreshes.
 */
using System;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    public sealed class InfoItem : BindableBase
    {
        public InfoItem(string titleLocId, string descriptionLocId)
            : this(titleLocId)
        {
            DescriptionLocId = descriptionLocId;
        }

        public InfoItem(string titleLocId)
        {
            TitleLocId = titleLocId;
            TranslationManager.Instance.LanguageChanged += OnLanguageChanged;
        }

        public string TitleLocId { get; set; }

        public string DescriptionLocId { get; set; }

        public string Title => TranslationManager.Instance.Translate(TitleLocId);

        /// <summary>
        /// Items built with only a title id have no description id and show an empty string instead
        /// of a translation.
        /// </summary>
        public string Description => string.IsNullOrEmpty(DescriptionLocId)
            ? string.Empty
            : TranslationManager.Instance.Translate(DescriptionLocId);

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(Description));
        }
    }
}
