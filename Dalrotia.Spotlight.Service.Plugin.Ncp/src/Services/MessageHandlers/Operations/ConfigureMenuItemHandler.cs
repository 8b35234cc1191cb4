/*
 * Handles the "spotlight.ui.configure_menu_item" operation, with the name compared
 * case-insensitively, by storing a menu item setting in global settings. Handle reads a non-empty
 * "menu_name", a "menu_item_type" parsed as MenuItemType and an "expiration_date" parsed with
 * DateTime.Parse. It then writes them under a key derived from the menu name in the MenuItems
 * section. Any exception while reading, parsing or writing is logged as a warning and reported as
 * false, so a bad parameter does not reach the caller as an exception.
 */
using System;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    [ExportEx(typeof(IPerformOperationHandler))]
    internal sealed class ConfigureMenuItemHandler : IPerformOperationHandler
    {
        private readonly IGlobalSettings _settings;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ConfigureMenuItemHandler>();
        
        public ConfigureMenuItemHandler(IGlobalSettings settings)
        {
            _settings = settings;
        }

        public bool CanHandle(Dalrotia.Oxygen.Ncp.Commands.PerformOperation message) =>
            message.OperationName.Equals("spotlight.ui.configure_menu_item", StringComparison.InvariantCultureIgnoreCase);

        public bool Handle(Dalrotia.Oxygen.Ncp.Commands.PerformOperation message)
        {
            try
            {
                // A missing or empty menu name is expected to fail here, before any setting is
                // written.
                var menuName = message.Parameters.GetNonEmptyString("menu_name");
                var menuItemType = message.Parameters.GetValue("menu_item_type", EnumValues.Parse<MenuItemType>);
                var expirationDateUtc = message.Parameters.GetValue("expiration_date", DateTime.Parse);

                // The return value of Write becomes the handler's result, so a write that reports
                // failure gives false without a log entry.
                return _settings.Write(SettingsSections.MenuItems, MenuItemSetting.MakeKey(menuName), 
                    new MenuItemSetting
                    {
                        ExpirationDateUtc = expirationDateUtc,
                        ItemType = menuItemType
                    });
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Failed to perform operation");

                return false;
            }
        }
    }
}
