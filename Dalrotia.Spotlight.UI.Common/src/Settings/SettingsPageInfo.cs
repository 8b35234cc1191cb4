/*
 * Base for settings page descriptors: stores the localization id, visibility and icon given at
 * construction and derives Key from the type name with "SettingsPageInfo" removed, so
 * GeneralSettingsPageInfo gets Key "General"; a null ParentKey places the page at the top level.
 */
namespace Dalrotia.Spotlight.UI.Common.Settings
{
    public abstract class SettingsPageInfo : ISettingsPageInfo
    {
        public abstract float Order { get; }

        protected SettingsPageInfo(string menuItemLocalizationId, bool isVisible = true, string iconResourceId = null)
        {
            MenuItemLocalizationId = menuItemLocalizationId;
            IsVisible = isVisible;
            IconResourceId = iconResourceId;
        }

        public virtual string ParentKey => null;
        public virtual string Key => GetType().Name.Replace("SettingsPageInfo", string.Empty);

        public bool IsVisible { get; }
        public string MenuItemLocalizationId { get; }
        public string IconResourceId { get; }
    }
}
