/*
 * Read-only contract for one exclusion entry: its value, display text, tooltip text, ItemType and
 * automation id.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces
{
    public interface IExclusionItem
    {
        string Value { get; }

        string DisplayName { get; }

        string ToolTipText { get; }

        ItemType Type { get; }

        string AutomationId { get; }
    }
}
