/*
 * Immutable exclusion entry that pairs a required path value with an item type and optional
 * display and tooltip texts, and derives a lower-cased automation id from the display name.
 */
using System;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;
using ItemType = Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces.ItemType;
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion
{
    internal class ExclusionItem : IExclusionItem
    {
        public ExclusionItem(ItemType type, string path, string displayName, string toolTipText)
        {
            // The path passes through Guard.NotNullOrWhitespace before it becomes Value, the
            // property the list compares entries on.
            this.Value       = Guard.NotNullOrWhitespace(path, nameof(path));
            this.Type        = type;
            this.DisplayName = displayName;
            this.ToolTipText = toolTipText;
        }

        public String   Value        { get; }
        public String   DisplayName  { get; }
        public String   ToolTipText  { get; }
        public ItemType Type         { get; }
        /// <summary>
        /// Null when DisplayName is null; ToLower uses the current culture, so "Docs" gives "docs".
        /// </summary>
        public String   AutomationId => DisplayName?.ToLower();
    }
}
