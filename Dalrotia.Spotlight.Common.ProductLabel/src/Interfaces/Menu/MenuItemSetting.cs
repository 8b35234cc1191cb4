/*
 * Pairs a menu item type with a UTC expiry, compares settings by both values, and builds setting
 * keys from menu names.
 */
using System;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu
{
    public class MenuItemSetting
    {
        public MenuItemType ItemType { get; set; }

        public DateTime ExpirationDateUtc { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is MenuItemSetting test)
                return ItemType == test.ItemType
                       && ExpirationDateUtc.Equals(test.ExpirationDateUtc);

            return false;
        }

        public override int GetHashCode()
        {
            return (ItemType, ExpirationDateUtc).GetHashCode();
        }

        /// <summary>
        /// For example, the menu name Help gives MenuItemType.Help.
        /// </summary>
        public static string MakeKey(string menuName) => $"MenuItemType.{menuName}";
    }
}
