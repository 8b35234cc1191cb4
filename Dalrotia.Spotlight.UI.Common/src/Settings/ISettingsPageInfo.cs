/*
 * Describes one settings page: sort order, key, parent key, visibility, and resource ids for its
 * menu text and icon.
 */
namespace Dalrotia.Spotlight.UI.Common.Settings
{
    public interface ISettingsPageInfo
    {
        float Order { get; }
        string Key { get; }
        string ParentKey { get; }
        bool IsVisible { get; }
        string MenuItemLocalizationId { get; }
        string IconResourceId { get; }
    }
}
