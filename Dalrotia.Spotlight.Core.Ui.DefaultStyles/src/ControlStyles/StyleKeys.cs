/*
 * Defines resource keys for control styles, each a ComponentResourceKey built from the StyleKeys
 * type and a string id, so that a style registered in a resource dictionary under the same type
 * and id can be looked up through these fields.
 */
using System.Windows;

namespace Dalrotia.Spotlight.Core.Ui.DefaultStyles.ControlStyles
{
    public static class StyleKeys
    {
        /// <summary>
        /// ComponentResourceKey instances compare equal when both type and id match, so each call
        /// makes a new object but still finds the same resource.
        /// </summary>
        static ResourceKey Key(string key) => new ComponentResourceKey(typeof(StyleKeys), key);

        public static readonly ResourceKey PrimaryButton = Key("PrimaryButton");
        public static readonly ResourceKey SecondaryButton = Key("SecondaryButton");
        public static readonly ResourceKey MainMenuRadioButton = Key("MainMenuRadioButton");
        public static readonly ResourceKey SmallProgressBar = Key("SmallProgressBar");
        public static readonly ResourceKey ProgressBar = Key("ProgressBar");
        public static readonly ResourceKey TileDropShadow = Key("TileDropShadow");

        /// <summary>
        /// These two ids end in "Temp" and do not match the field names, so a dictionary entry must
        /// use the id string, not the field name.
        /// </summary>
        public static readonly ResourceKey PrimeButton = Key("PrimeButtonTemp");
        public static readonly ResourceKey LessIntrusivePrimeButton = Key("LessIntrusivePrimeButtonTemp");
        public static readonly ResourceKey TextButton = Key("TextButton");
        public static readonly ResourceKey IconButton = Key("IconButton");
        public static readonly ResourceKey IconTextButton = Key("IconTextButton");
        public static readonly ResourceKey PopupMenuItemButton = Key("PopupMenuItemButton");
        public static readonly ResourceKey FullColorIconButton = Key("FullColorIconButton");
        public static readonly ResourceKey TitleBarButtonBase = Key("TitleBarButtonBase");
        public static readonly ResourceKey TitleBarButton = Key("TitleBarButton");
        public static readonly ResourceKey LinkButton = Key("LinkButton");
    }
}
