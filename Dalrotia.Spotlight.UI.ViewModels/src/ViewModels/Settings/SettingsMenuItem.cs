/*
 * Builds one node of the settings navigation tree from page info, recursively creating a child for
 * each sub page the container lists under this page's key, one hierarchy level deeper. Selecting a
 * node calls the supplied callback with its key. Select walks the tree to mark the node with a
 * matching key, expanding its ancestors on the way. The title is translated on demand and
 * re-announced whenever the language changes.
 */
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Core.Ui.Resources;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    public class SettingsMenuItem : TreeViewItem
    {
        private readonly ITranslationManager _translation;

        public SettingsMenuItem(
            ISettingsPageInfo pageInfo,
            ISettingsPagesInfoContainer pageInfoContainer,
            Action<string> onSelected,
            ITranslationManager translation,
            IImagePathProvider imagePathProvider,
            int hierarchyLevel = 0)
        {
            // Pages without an icon resource get a null Icon, and the provider is not asked.
            var iconPath = pageInfo.IconResourceId != null ? imagePathProvider.GetImagePath(pageInfo.IconResourceId) : null;

            LocId = pageInfo.MenuItemLocalizationId;
            Icon = iconPath;
            HierarchyLevel = hierarchyLevel;
            Key = pageInfo.Key;
            SubItems = pageInfoContainer
                .GetSubPages(pageInfo.Key)
                .Select(x => new SettingsMenuItem(x, pageInfoContainer, onSelected, translation, imagePathProvider, hierarchyLevel + 1))
                .ToArray();

            _translation = translation;
            // Raising PropertyChanged for Title makes bindings read it again, which translates
            // LocId in the new language.
            _translation.LanguageChanged += (s, e) => RaisePropertyChanged(nameof(Title));

            Selected += (s, e) => onSelected(Key);
        }

        public object Icon { get; set; }

        public string Key { get; private set; }

        public IReadOnlyCollection<SettingsMenuItem> SubItems { get; private set; }

        public string Title => _translation.Translate(LocId);

        public string LocId { get; }

        /// <summary>
        /// Depth-first search that returns true if this node or a descendant has the key. Ancestors
        /// of the match are expanded and deselected, and siblings visited before the match deselect
        /// themselves; nodes after the match are not visited.
        /// </summary>
        public bool Select(string key)
        {
            if (Key == key)
            {
                // When this changes IsSelected, Selected is raised, which calls onSelected with
                // this key.
                IsSelected = true;
                return true;
            }

            foreach (var subitem in SubItems)
                if (subitem.Select(key))
                {
                    IsExpanded = true;
                    IsSelected = false;
                    return true;
                }

            IsSelected = false;
            return false;
        }
    }
}
