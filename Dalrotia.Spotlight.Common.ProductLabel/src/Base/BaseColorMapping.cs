/*
 * Derives the application's named brushes from a color palette that has already been loaded into a
 * resource dictionary. A fixed table maps each semantic resource key, such as a button, text or
 * border brush, to a palette key and an opacity. Apply walks that table, copies the referenced
 * palette brush, sets the opacity on the copy and stores it under the semantic key in the same
 * dictionary. In this document LoadColorScheme calls Apply right after the CSV definitions have
 * filled the palette, so every palette key the table names must exist by then. The entries with
 * opacity below 1 are disabled or inactive variants that reuse the palette key of their normal
 * variant.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Dalrotia.Spotlight.Common.ProductLabel.Base
{
    /// <summary>
    /// The class holds no state apart from the read-only table, so Apply can run against any number
    /// of dictionaries. Each call only reads Map and writes into the dictionary it is given.
    /// </summary>
    public static class BaseColorMapping
    {
        /// <summary>
        /// The key is the resource name the UI looks up; the value holds the palette key to copy
        /// and the opacity to give the copy. One palette key can back many names: tile-background
        /// backs LoadingAnimationBackground, InfoBannerBackground, ListSelectedItemBackground and
        /// several others, and each name gets its own brush object. Opacities here are 1, 0.6 or
        /// 0.2. A value of 1 gives a fully opaque copy even if the palette brush had some other
        /// opacity. The collection initializer calls Add for every entry, so a duplicate key here
        /// would throw when the type is first used.
        /// </summary>
        private static readonly Dictionary<string, (string color, double opacity)> Map =
            new Dictionary<string, (string color, double opacity)>
            {
                {"MainBackground", ("main-background", 1)},
                {"PageBackground", ("page-background", 1)},
                {"TileBackground", ("tile-background", 1)},
                {"TileHoverBackground", ("tile-hover-background", 1)},
                {"PopupMenuBackground", ("popup-menu-background", 1)},
                {"PopupMenuHoverItemBackground", ("popup-menu-hover-background", 1)},
                {"LoadingAnimationBackground", ("tile-background", 1)},
                {"LoadingAnimationForeground", ("good-state-color", 1)},
                {"InfoBannerBackground", ("tile-background", 1)},
                {"InfoBadgeBackground", ("good-state-color", 1)},
                {"VpnLoadingBackground", ("tile-background", 1)},
                {"PageLightBackground", ("tile-background", 1)},
                {"TitleBarBackground", ("main-background", 1)},
                {"ListItemBackground", ("main-hover-background", 1)},
                {"ListItemAlternationBackground", ("main-hover-background", 1)},
                {"NotificationBackground", ("notification-background", 1)},
                {"NotificationDetailsBackground", ("main-hover-background", 1)},
                {"ListHoveredItemBackground", ("popup-menu-hover-background", 1)},
                {"ListSelectedItemBackground", ("tile-background", 1)},
                {"DiscreteTileBackground", ("page-background", 1)},
                {"GameTileBackground", ("page-background", 1)},
                {"BlackoutBackground", ("blackout-background", 1)},
                {"QuickActionBackground", ("quick-action-background", 1)},
                {"PrimaryButtonBackground", ("cta-color", 1)},
                {"PrimaryButtonHoverBackground", ("cta-hover-color", 1)},
                {"PrimaryButtonDisabledBackground", ("cta-color", 0.2)},
                {"SecondaryButtonBackground", ("button-background", 1)},
                {"SecondaryButtonHoverBackground", ("button-hover-background", 1)},
                {"SecondaryButtonDisabledBackground", ("button-background", 0.6)},
                {"PrimeButtonBackground", ("upsell-color", 1)},
                {"PrimeButtonHoverBackground", ("upsell-hover-color", 1)},
                {"AccountButtonBackground", ("control-background", 1)},
                {"AccountButtonBackgroundHover", ("control-background-hover", 1)},
                {"LessIntrusivePrimeButtonBorderBrush", ("upsell-color", 1)},
                {"LessIntrusivePrimeButtonTextBrush", ("upsell-color", 1)},
                {"LessIntrusivePrimeButtonBackground", ("button-background", 1)},
                {"LessIntrusivePrimeButtonHoverBorderBrush", ("upsell-hover-color", 1)},
                {"LessIntrusivePrimeButtonHoverBackground", ("button-hover-background", 1)},
                {"LessIntrusivePrimeButtonHoverTextBrush", ("upsell-color", 1)},

                {"TitleTextBrush", ("main-text-color", 1)},
                {"TitleTextDisabledBrush", ("main-text-color", 0.6)},
                {"TitleTextHighlightGoodBrush", ("good-state-color", 1)},
                {"SubtitleTextBrush", ("secondary-text-color", 1)},
                {"DescriptionTextBrush", ("secondary-text-color", 1)},
                {"PopupTextBrush", ("main-text-color", 1)},
                {"PopupHoverTextBrush", ("popup-menu-hover-text", 1)},
                {"NotificationTextBrush", ("main-text-color", 1)},
                {"LinkTextBrush", ("link-text-color", 1)},
                {"LinkHoverTextBrush", ("link-text-hover-color", 1)},
                {"LinkInactiveTextBrush", ("link-text-color", 0.2)},
                {"PrimaryButtonTextBrush", ("cta-button-text-color", 1)},
                {"PrimaryButtonInactiveTextBrush", ("cta-button-text-color", 0.2)},
                {"SecondaryButtonTextBrush", ("button-text", 1)},
                {"SecondaryButtonHoverTextBrush", ("button-hover-text", 1)},
                {"SecondaryButtonInactiveTextBrush", ("button-text", 0.6)},
                {"PrimeButtonTextBrush", ("main-text-color", 1)},
                {"AccountButtonTextBrush", ("title-bar-icons-color", 1)},
                {"TileDescriptionTextBrush", ("secondary-text-color", 1)},
                {"ElementsSeparatorBrush", ("list-items-separator", 1)},
                {"StartPageDescriptionTextBrush", ("secondary-text-color", 1)},
                {"InfoBadgeTextBrush", ("main-text-color", 1)},
                {"PlaceholderTextBrush", ("secondary-text-color", 1)},
                {"ListItemTextBrush", ("list-item-text", 1)},
                {"GoodStateTextBrush", ("good-text-color", 1)},

                {"AccountButtonIconBrush", ("title-bar-icons-color", 1)},
                {"TileIconBrush", ("tile-icons-color", 1)},
                {"TitleIconBrush", ("secondary-text-color", 1)},
                {"InfoIconBrush", ("info-color", 1)},
                {"ErrorIconBrush", ("bad-state-color", 1)},
                {"TitlebarIconButtonBrush", ("title-bar-icons-color", 1)},
                {"TopicIconBrush", ("secondary-text-color", 1)},
                {"InboxNotificationCircleBrush", ("notification-circle-color", 1)},
                {"GoodStateBgBrush", ("good-state-color", 1)},
                {"GoodStateFgBrush", ("main-text-color", 1)},
                {"WarningStateBgBrush", ("warning-color", 1)},
                {"WarningStateFgBrush", ("main-text-color", 1)},
                {"BadStateBgBrush", ("bad-state-color", 1)},
                {"BadStateFgBrush", ("main-text-color", 1)},
                {"InProgressStateBgBrush", ("tile-background", 1)},
                {"InProgressStateFgBrush", ("main-text-color", 1)},
                {"DefaultStateBgBrush", ("tile-background", 1)},
                {"GoodStateIconBrush", ("good-state-color", 1)},

                {"VpnLatencyMedium", ("warning-color", 1)},
                {"VpnLatencySlow", ("bad-state-color", 1)},

                {"MainWindowBorder", ("main-background", 1)},
                {"PopupMenuSeparator", ("popup-menu-separator", 1)},
                {"PopupMenuBorder", ("popup-menu-border", 1)},
                {"TitleBarBorder", ("main-background", 1)},
                {"SecondaryButtonBorder", ("button-border", 1)},
                {"SecondaryButtonHoverBorder", ("button-hover-border", 1)},
                {"DefaultStateBorderBrush", ("main-background", 1)},
                {"BorderBrush", ("control-border", 1)},
                {"HighlightBorderBrush", ("cta-color", 1)},
                {"DiscreteTileBorderBrush", ("discrete-tile-border", 1)},
                {"GameTileBorderBrush", ("control-border", 1)},
                {"GameTileDropShadowBrush", ("main-hover-background", 1)},
                {"ImageIconOverlayBrush", ("popup-menu-separator", 1)},
                {"QuickActionBorder", ("quick-action-border", 1)},
                {"PrimeButtonBorderBrush", ("upsell-color", 1)},
                {"PrimeButtonHoverBorderBrush", ("upsell-hover-color", 1)},

                {"NotificationSeparatorInfoBrush", ("info-color", 1)},
                {"NotificationSeparatorWarningBrush", ("warning-color", 1)},
                {"NotificationSeparatorErrorBrush", ("error-color", 1)},
                {"NotificationSeparatorRestartBrush", ("bad-state-color", 1)},
                {"NotificationSeparatorGoodBrush", ("good-state-color", 1)},

                {"PromoBannerButtonBorderBrush", ("secondary-text-color", 1)},

                {"ToolTipBackgroundBrush", ("tooltip-background", 1)},
                {"ToolTipTextBrush", ("tooltip-text-color", 1)},

                {"ColumnHeaderBrush", ("list-column-header-color", 1)},
                {"ColumnHeaderHoverBrush", ("list-column-header-hover-color", 1)},
                {"SelectedItemBrush", ("list-selected-item-color", 1)},
                {"ItemSeparatorBrush", ("list-items-separator", 1)},
                {"RemoveItemIconBrush", ("list-remove-item-color", 1)},

                {"ControlBodyEnabledOffBackgroundBrush", ("control-body-background-1", 1)},
                {"ControlBodyEnabledOffBorderBrush", ("control-body-border-1", 1)},
                {"ControlBodyEnabledOffHoverBackgroundBrush", ("control-body-background-1", 1)},
                {"ControlBodyEnabledOffHoverBorderBrush", ("control-body-border-2", 1)},
                {"ControlBodyEnabledOnBackgroundBrush", ("control-body-background-2", 1)},
                {"ControlBodyEnabledOnBorderBrush", ("control-body-border-2", 1)},
                {"ControlBodyEnabledOnHoverBackgroundBrush", ("control-body-background-3", 1)},
                {"ControlBodyEnabledOnHoverBorderBrush", ("control-body-border-2", 1)},
                {"ControlBodyDisabledBackgroundBrush", ("control-body-background-4", 1)},
                {"ControlBodyDisabledBorderBrush", ("control-body-border-3", 1)},
                {"ControlClickableEnabledOnBackgroundBrush", ("control-clickable-background-1", 1)},
                {"ControlClickableEnabledOffBackgroundBrush", ("control-clickable-background-2", 1)},
                {"ControlClickableDisabledBackgroundBrush", ("control-clickable-background-3", 1)},
                {"ControlSelectedBackgroundBrush", ("control-selected-color", 1)},

                {"PaginationDotOffBackgroundBrush", ("control-clickable-background-3", 1)},
                {"PaginationDotOffHoverBackgroundBrush", ("button-hover-border", 1)},
                {"PaginationDotOnBackgroundBrush", ("control-body-background-3", 1)},

                {"UpToDateBrush", ("good-state-color", 1)},
                {"ModerateSeverityBrush", ("upsell-color", 1)},
                {"CriticalSeverityBrush", ("bad-state-color", 1)},

                {"UpdateInProgressBrush", ("main-text-color", 1)},
                {"UpdateInQueueBrush", ("secondary-text-color", 1)},
                {"UpdateButtonBorderBrush", ("button-border", 1)},
                {"UpdateFailedBrush", ("bad-state-color", 1)},
                {"RetryFailedBrush", ("main-text-color", 1)},
                {"ExcludedBrush", ("secondary-text-color", 1)},
                
                {"TextBoxBackgroundBrush", ("control-background", 1)},
                {"TextBoxBorderBrush", ("control-border", 1)},
                {"TextBoxTextBrush", ("main-text-color", 1)},
                {"TextBoxCaretBrush", ("main-text-color", 1)},
                {"TextBoxErrorBorderBrush", ("bad-state-color", 1)},
                {"TextBoxErrorTextBrush", ("input-error-text-color", 1)},
                {"TextBoxLightBackgroundBrush", ("control-background", 1)},
                {"TextBoxLightTextBrush", ("main-text-color", 1)},

                {"ProgressBarForeground", ("progress-bar-color", 1)},
                {"ProgressBarBackground", ("progress-bar-background", 1)},
                {"SmallProgressBarForeground", ("progress-bar-color", 1)},
                {"SmallProgressBarBackground", ("tile-background", 1)},

                {"ComboBoxPopupBackground", ("popup-menu-background", 1)},
                {"ComboBoxPopupBorder", ("popup-menu-border", 1)},
                {"ComboBoxPopupItemText", ("main-text-color", 1)},
                {"ComboBoxPopupItemSelected", ("popup-menu-selected-background", 1)},
                {"ComboBoxPopupItemHoverBackground", ("popup-menu-hover-background", 1)},
                {"ComboBoxPopupItemHoverText", ("popup-menu-hover-text", 1)},
                {"ComboBoxArrowBrush", ("cta-button-text-color", 1)},

                {"NewPopupMenuItemDefaultBackground", ("new-popup-menu-item-default-background", 1)},
                {"NewPopupMenuItemDefaultBorder", ("new-popup-menu-item-default-border", 1)},
                {"NewPopupMenuItemHoverBackground", ("new-popup-menu-item-hover-background", 1)},
                {"PopupSeparator", ("popup-menu-border", 1)},
            };

        /// <summary>
        /// Every palette key named in Map must already be in dict as a SolidColorBrush, and no Map
        /// key may be in dict yet. A missing palette entry, or one of another type, makes the cast
        /// or the Clone call throw. A Map key that is already in dict makes Add throw. Calling
        /// Apply twice on the same dictionary therefore fails on the first entry it reaches, and
        /// any entries added before a failure stay in dict.
        /// </summary>
        public static void Apply(ResourceDictionary dict)
        {
            // Each entry is handled on its own, so the enumeration order of Map does not change
            // the final result. The order only decides which entry a failure stops at.
            foreach (var entry in Map)
            {
                // The palette brush is cloned because one palette key feeds many names with
                // different opacities. Without the copy, setting 0.2 for
                // PrimaryButtonDisabledBackground would change the single cta-color brush itself.
                // PrimaryButtonBackground and HighlightBorderBrush would then share that brush,
                // and its final opacity would depend on whichever entry ran last. Clone returns a
                // modifiable copy even when the source brush is frozen.
                var brush = ((SolidColorBrush)dict[entry.Value.color]).Clone();
                // Example: SecondaryButtonDisabledBackground copies the button-background brush
                // and gives the copy Opacity 0.6, while SecondaryButtonBackground gets its own
                // copy of the same brush at 1. WPF multiplies brush opacity with the color's own
                // alpha when rendering.
                brush.Opacity = entry.Value.opacity;
                // The copy goes into the same dictionary the palette came from, so palette keys
                // and derived names sit side by side and lookups can find either. The palette
                // brush itself keeps its original opacity.
                dict.Add(entry.Key, brush);
            }
        }
    }
}
