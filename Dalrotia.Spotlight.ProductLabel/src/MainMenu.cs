/*
 * Describes the main menu as two arrays of MenuItemDefinition, an upper and a lower one, which are
 * exposed through IMainMenuDefinition. The class holds no state: each read of either property
 * builds new definition objects, so no instance is shared between callers. Page entries tie a
 * Category to a button Name, a TextId and, in most cases, an IconId. Hidden and Separator entries
 * carry only layout values such as height, margin and stacking. Two entries, AppStore and the
 * identity assistant, also name a RuntimeVisibilityProvider, which ties whether they are shown to
 * a provider named by that string rather than to anything fixed here.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using DryIocAttributes;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    /// <summary>
    /// ExportEx from DryIocAttributes marks the class for export under IMainMenuDefinition, so it
    /// is reached through that interface; it needs no constructor arguments because it has only the
    /// implicit parameterless constructor. Entry heights differ by section. Every upper page entry
    /// except BetaInformation sets EntryHeight 88, while BetaInformation and the hidden upper
    /// entries leave it at the MenuItemDefinition default. The lower section uses 40 for its
    /// separator, 50 for the mobile entry and 65 for the identity assistant. Only Status sets
    /// IsDefaultSelected, and About and BetaInformation are the only page entries without an
    /// IconId.
    /// </summary>
    [ExportEx(typeof(IMainMenuDefinition))]
    public class MainMenu : IMainMenuDefinition
    {
        /// <summary>
        /// A fresh array is built on every read, so callers may modify the result without affecting
        /// later reads.
        /// </summary>
        public MenuItemDefinition[] UpperItems => new MenuItemDefinition[]
        {
            // Top padding
            new MenuItemDefinition
            {
                // Padding entries carry no Category or Name, only spacing; the unnamed padding
                // entries mark the top, the gap after Status and the trailing filler.
                ItemType = MenuItemType.Hidden,
            },
            new MenuItemDefinition
            {
                Category = Category.SmartScan,
                ItemType = MenuItemType.Page,
                Name = "btnStatus",
                TextId = "MainMenuStatus",
                IconId = "imgMainMenuStatus",
                IsDefaultSelected = true,
                EntryHeight = 88,
            },
            
            // Separator after Status
            new MenuItemDefinition
            {
                ItemType = MenuItemType.Hidden,
            },

            new MenuItemDefinition
            {
                Category = Category.Security,
                ItemType = MenuItemType.Page,
                Name = "btnSecurity",
                TextId = "MainMenuSecurity",
                IconId = "imgMainMenuSecurity",
                EntryHeight = 88,
            },
            new MenuItemDefinition
            {
                Category = Category.Privacy,
                ItemType = MenuItemType.Page,
                Name = "btnPrivacy",
                TextId = "MainMenuPrivacy",
                IconId = "imgMainMenuPrivacy",
                EntryHeight = 88,
            },
            new MenuItemDefinition
            {
                Category = Category.Performance,
                ItemType = MenuItemType.Page,
                Name = "btnPerformance",
                TextId = "MainMenuPerformance",
                IconId = "imgMainMenuPerformance",
                EntryHeight = 88,
            },
            new MenuItemDefinition
            {
                Category = Category.AppStore,
                ItemType = MenuItemType.Page,
                RuntimeVisibilityProvider = "AppStoreAvailable",
                Name = "btnAppStore",
                TextId = "MainMenuAppStore",
                IconId = "imgMainMenuAppstore",
                EntryHeight = 88,
                AllowsContentAnimation = false,
            },
            // About
            new MenuItemDefinition
            {
                Category = Category.AboutTab,
                ItemType = MenuItemType.Page,
                Name = "btnMenuAbout",
                TextId = "NavAboutBtnLabel",
                EntryHeight = 88,
            },
            // Page Label
            new MenuItemDefinition
            {
                Category = Category.BetaInformationTab,
                ItemType = MenuItemType.Page,
                Name = "btnMenuBetaInformation",
                TextId = "BetaBadgeText",
            },
            // Flexible filling
            new MenuItemDefinition
            {
                ItemType = MenuItemType.Hidden,
                IconStacking = Orientation.Vertical,
                TextMargin = new Thickness(0, 10, 0, 0),
            },
        };

        /// <summary>
        /// Entries here stack icon and text horizontally with a negative left text margin of -10,
        /// unlike the upper items.
        /// </summary>
        public MenuItemDefinition[] LowerItems => new MenuItemDefinition[]
        {
            // Separator
            new MenuItemDefinition
            {
                // Lower items keep the separator first and the bottom padding last, framing the
                // two category entries between them.
                ItemType = MenuItemType.Separator,
                EntryHeight = 40,
            },
            new MenuItemDefinition
            {
                Category = Category.DesktopToMobileTab,
                ItemType = MenuItemType.Page,
                Name = "btnDesktop2Mobile",
                TextId = "MainMenuMobile",
                IconId = "imgMainMenuMobile",
                IconStacking = Orientation.Horizontal,
                EntryHeight = 50,
                TextMargin = new Thickness(-10, 7, 10, 0),
            },
            new MenuItemDefinition
            {
                Category = Category.IdentityAssistantProxy,
                ItemType = MenuItemType.Page,
                RuntimeVisibilityProvider = "IdentityAssistantAvailable",
                Name = "btnNewIdentityAssistant",
                TextId = "PrivacyIdentityAssistantTileTitle",
                IconId = "imgMainMenuIdentityassistant",
                IconStacking = Orientation.Horizontal,
                EntryHeight = 65,
                TextMargin = new Thickness(-10, 7, 10, 0),
            },
            // Bottom padding
            new MenuItemDefinition
            {
                ItemType = MenuItemType.Hidden,
            }
        };
    }
}
