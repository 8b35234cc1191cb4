/*
 * Lets global settings override a menu item's type. It reads a setting keyed by the item's name
 * from the menu items section, and if the setting exists and has not expired by the injected
 * clock's UTC time, it replaces the item type and logs the change.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using System.ComponentModel.Composition;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    [Export(typeof(IMenuItemDefinitionTransformer))]
    public class MenuItemFromSettingsTransformer : IMenuItemDefinitionTransformer
    {
        private readonly IReadOnlyGlobalSettings _globalSettings;
        private readonly IClock _clock;

        private readonly ILogger _logger = LoggerFactory.GetLogger<MenuItemFromSettingsTransformer>();

        public MenuItemFromSettingsTransformer(IReadOnlyGlobalSettings globalSettings, IClock clock)
        {
            _globalSettings = globalSettings;
            _clock = clock;
        }

        /// <summary>
        /// A menu item configured in the settings (under its name) takes the item type stored
        /// there until the setting expires.
        /// </summary>
        public MenuItemDefinition Transform(MenuItemDefinition menuItem)
        {
            // Read yields an optional setting. ValueOr returns the untouched definition when no
            // setting exists or the setting has expired.
            return _globalSettings.Read<MenuItemSetting>(SettingsSections.MenuItems, MenuItemSetting.MakeKey(menuItem.Name))
                .Where(setting => setting.ExpirationDateUtc > _clock.UtcNow)
                .Select(setting =>
                {
                    _logger.Debug("Menu item {Name} becomes {ItemType}", menuItem.Name, setting.ItemType);
                    // The type is set on the definition passed in, and that same definition is
                    // returned.
                    menuItem.ItemType = setting.ItemType;
                    return menuItem;
                })
                .ValueOr(menuItem);
        }
    }
}
