/*
 * Builds derived WPF brush resources from a palette of base brushes that is already in a
 * ResourceDictionary. A fixed static table maps each control-level resource key to a palette key
 * and an opacity. For every table entry, Apply copies the palette brush found in the given
 * dictionary, sets the entry's opacity on the copy and stores the copy under the control-level
 * key. The palette keys must be present before Apply runs. Apply only adds keys, so a second call
 * on the same dictionary fails on the first key it has already added.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Dalrotia.Spotlight.Bootstrapper
{
    /// <summary>
    /// Holds no state but the read-only table, and Apply never changes Map, so Apply can be called
    /// on any number of separate dictionaries.
    /// </summary>
    public static class BaseColorMapping
    {
        /// <summary>
        /// Keys are the resource names the UI looks up; each value names the palette brush to copy
        /// and the opacity to give the copy. Many keys share one source: tile-background feeds
        /// LoadingAnimationBackground, InfoBannerBackground, VpnLoadingBackground and others, and
        /// each of them still gets its own brush. Keys compare case-sensitively, so
        /// CheckboxSelectedBackground and CheckBoxSelectedBackgroundBrush are separate entries; a
        /// repeated key would make this initializer throw when the class is first used. No source
        /// name here is also a key, so entries do not depend on each other and the order Apply
        /// visits them in does not change the result.
        /// </summary>
        private static readonly Dictionary<string, OpacityValue> Map = new Dictionary<string, OpacityValue>
        {
            //Common
            {"MainBackground", new OpacityValue("main-background")},
            {"PageBackground", new OpacityValue("page-background")},
            {"TileBackground", new OpacityValue("tile-background")},
            { "TileHoverBackground", new OpacityValue("tile-hover-background") },
            { "PopupMenuBackground", new OpacityValue("popup-menu-background") },
            { "PopupMenuHoverItemBackground", new OpacityValue("popup-menu-hover-background") },
            {"LoadingAnimationBackground", new OpacityValue("tile-background")},
            {"InfoBannerBackground", new OpacityValue("tile-background")},
            {"InfoBadgeBackground", new OpacityValue("good-state-color")},
            {"VpnLoadingBackground", new OpacityValue("tile-background")},
            { "PageLightBackground", new OpacityValue("tile-background") },
            { "TitleBarBackground", new OpacityValue("main-background") },
            { "ListItemBackground", new OpacityValue("main-hover-background") },
            { "ListItemAlternationBackground", new OpacityValue("main-hover-background") },
            {"NotificationBackground", new OpacityValue("notification-background")},
            { "NotificationDetailsBackground", new OpacityValue("main-hover-background") },

            // Button

            //ControlBody
            {"ControlBodyEnabledOffBackgroundBrush", new OpacityValue("control-body-background-1")},
            {"ControlBodyEnabledOffBorderBrush", new OpacityValue("control-body-border-3")},

            {"ControlBodyEnabledOffHoverBackgroundBrush", new OpacityValue("control-body-background-1")},
            {"ControlBodyEnabledOffHoverBorderBrush", new OpacityValue("control-body-border-2")},

            {"ControlBodyEnabledOnBackgroundBrush", new OpacityValue("control-body-background-2")},
            {"ControlBodyEnabledOnBorderBrush", new OpacityValue("control-body-border-2")},

            {"ControlBodyEnabledOnHoverBackgroundBrush", new OpacityValue("control-body-background-3")},
            {"ControlBodyEnabledOnHoverBorderBrush", new OpacityValue("control-body-border-2")},

            {"ControlBodyDisabledBackgroundBrush", new OpacityValue("control-body-background-4")},
            {"ControlBodyDisabledBorderBrush", new OpacityValue("control-body-border-3")},

            //ControlClickable
            {"ControlClickableEnabledOnBackgroundBrush", new OpacityValue("control-clickable-background-1")},
            {"ControlClickableEnabledOffBackgroundBrush", new OpacityValue("control-clickable-background-2")},
            {"ControlClickableDisabledBackgroundBrush", new OpacityValue("control-clickable-background-3")},

            //PrimaryButton
            {"PrimaryButtonBackground", new OpacityValue("cta-color")},
            {"PrimaryButtonHoverBackground", new OpacityValue("cta-hover-color")},
            {"PrimaryButtonDisabledBackground", new OpacityValue("cta-disabled-color")},

            //SecondaryButton
            {"SecondaryButtonBackground", new OpacityValue("button-background")},
            {"SecondaryButtonHoverBackground", new OpacityValue("button-hover-background")},
            {"SecondaryButtonDisabledBackground", new OpacityValue("button-background", 0.6)},

            //PrimeButton
            {"PrimeButtonBackground", new OpacityValue("upsell-color")},
            {"PrimeButtonHoverBackground", new OpacityValue("upsell-hover-color")},

            //AccountButton
            {"AccountButtonBackground", new OpacityValue("control-background")},
            { "AccountButtonBackgroundHover", new OpacityValue("popup-menu-background") },

            //LessIntrusivePrimeButton
            {"LessIntrusivePrimeButtonBorderBrush", new OpacityValue("upsell-color")},
            {"LessIntrusivePrimeButtonTextBrush", new OpacityValue("upsell-color")},
            {"LessIntrusivePrimeButtonBackground", new OpacityValue("button-background")},
            {"LessIntrusivePrimeButtonHoverBorderBrush", new OpacityValue("upsell-hover-color")},
            {"LessIntrusivePrimeButtonHoverBackground", new OpacityValue("button-hover-background")},
            {"LessIntrusivePrimeButtonHoverTextBrush", new OpacityValue("upsell-color")},

            // Text

            {"TitleTextBrush", new OpacityValue("main-text-color")},
            {"TitleTextDisabledBrush", new OpacityValue("main-text-color", 0.6)},
            {"TitleSecondaryTextBrush", new OpacityValue("main-text-color-2")},
            {"SubtitleTextBrush", new OpacityValue("secondary-text-color")},
            {"DescriptionTextBrush", new OpacityValue("secondary-text-color")},
            {"PopupTextBrush", new OpacityValue("main-text-color")},
            {"NotificationTextBrush", new OpacityValue("main-text-color")},
            {"LinkTextBrush", new OpacityValue("link-text-color")},
            {"LinkHoverTextBrush", new OpacityValue("link-text-hover-color")},
            {"LinkInactiveTextBrush", new OpacityValue("secondary-text-color")},
            {"PrimaryButtonTextBrush", new OpacityValue("cta-button-text-color")},
            {"PrimaryButtonInactiveTextBrush", new OpacityValue("cta-button-text-disabled-color")},
            {"SecondaryButtonTextBrush", new OpacityValue("button-text")},
            {"SecondaryButtonHoverTextBrush", new OpacityValue("button-hover-text")},
            {"SecondaryButtonInactiveTextBrush", new OpacityValue("button-text", 0.6)},
            {"PrimeButtonTextBrush", new OpacityValue("main-text-color")},
            {"RegisterButtonTextBrush", new OpacityValue("title-bar-icons-color")},
            {"TileDescriptionTextBrush", new OpacityValue("secondary-text-color")},
            {"ElementsSeparatorBrush", new OpacityValue("list-items-separator")},
            {"StartPageDescriptionTextBrush", new OpacityValue("secondary-text-color")},
            {"InfoBadgeTextBrush", new OpacityValue("main-text-color")},
            {"PlaceholderTextBrush", new OpacityValue("secondary-text-color")},

            // Icons
            {"RegisterButtonIconBrush", new OpacityValue("title-bar-icons-color")},
            {"TileIconBrush", new OpacityValue("tile-icons-color")},
            {"TitleIconBrush", new OpacityValue("secondary-text-color")},
            {"InfoIconBrush", new OpacityValue("info-color")},
            {"ErrorIconBrush", new OpacityValue("bad-state-color")},
            {"TitlebarIconButtonBrush", new OpacityValue("title-bar-icons-color")},
            {"TopicIconBrush", new OpacityValue("secondary-text-color")},

            // States
            {"GoodStateBgBrush", new OpacityValue("good-state-color")},
            { "GoodStateFgBrush", new OpacityValue("main-text-color") },
            {"WarningStateBgBrush", new OpacityValue("warning-color")},
            { "WarningStateFgBrush", new OpacityValue("main-text-color") },
            {"BadStateBgBrush", new OpacityValue("bad-state-color")},
            { "BadStateFgBrush", new OpacityValue("main-text-color") },
            { "InProgressStateBgBrush", new OpacityValue("tile-background") },
            { "InProgressStateFgBrush", new OpacityValue("main-text-color") },
            { "DefaultStateBgBrush", new OpacityValue("tile-background") },
            { "GoodStateIconBrush", new OpacityValue("good-state-color") },
            {"VpnLatencyMedium", new OpacityValue("warning-color")},
            {"VpnLatencySlow", new OpacityValue("bad-state-color")},

            // Borders
            {"MainWindowBorder", new OpacityValue("main-background")},
            {"PopupMenuSeparator", new OpacityValue("popup-menu-separator")},
            { "PopupMenuBorder", new OpacityValue("popup-menu-border") },
            { "TitleBarBorder", new OpacityValue("main-background") },
            { "SecondaryButtonBorder", new OpacityValue("button-border") },
            { "SecondaryButtonHoverBorder", new OpacityValue("button-hover-border") },
            { "DefaultStateBorderBrush", new OpacityValue("main-background") },
            { "BorderBrush", new OpacityValue("control-border") },
            { "HighlightBorderBrush", new OpacityValue("cta-color") },
            {"PrimeButtonBorderBrush", new OpacityValue("upsell-color")},
            {"PrimeButtonHoverBorderBrush", new OpacityValue("upsell-hover-color")},
            {"NotificationSeparatorWarningBrush", new OpacityValue("warning-color")},
            {"NotificationSeparatorRestartBrush", new OpacityValue("bad-state-color")},
            { "PromoBannerButtonBorderBrush", new OpacityValue("secondary-text-color") },

            // ToolTips
            {"ToolTipBackgroundBrush", new OpacityValue("tooltip-background")},
            {"ToolTipTextBrush", new OpacityValue("tooltip-text-color")},

            // Lists
            {"ColumnHeaderBrush", new OpacityValue("list-column-header-color")},
            {"ColumnHeaderHoverBrush", new OpacityValue("list-column-header-hover-color")},
            {"SelectedItemBrush", new OpacityValue("list-selected-item-color")},
            {"ItemSeparatorBrush", new OpacityValue("list-items-separator")},
            { "RemoveItemIconBrush", new OpacityValue("list-remove-item-color") },

            //CheckBox
            { "CheckboxSelectedBackground", new OpacityValue("check-box-selected") },
            { "CheckboxSelectedBorderBrush", new OpacityValue("check-box-selected") },
            { "CheckBoxSelectedBackgroundBrush", new OpacityValue("check-box-selected") },
            { "CheckboxDisabledBackground", new OpacityValue("control-border") },
            { "CheckboxMarkBrush", new OpacityValue("check-box-mark") },
            { "CheckboxDisabledMarkBrush", new OpacityValue("check-box-mark", 0.6) },
            { "CheckBoxBulletBrush", new OpacityValue("check-box-mark") },
            { "CheckboxBorderBrush", new OpacityValue("check-box-border") },
            { "CheckboxBorderHoverBrush", new OpacityValue("check-box-selected") },
            { "CheckBoxUnselectedBorderBrush", new OpacityValue("control-border") },
            { "CheckboxBackground", new OpacityValue("check-box-background") },

            // CheckList
            { "UpToDateBrush", new OpacityValue("good-state-color") },
            { "ModerateSeverityBrush", new OpacityValue("upsell-color") },
            { "CriticalSeverityBrush", new OpacityValue("bad-state-color") },

            { "UpdateInProgressBrush", new OpacityValue("main-text-color") },
            { "UpdateInQueueBrush", new OpacityValue("secondary-text-color") },
            { "UpdateButtonBorderBrush", new OpacityValue("button-border") },

            { "UpdateFailedBrush", new OpacityValue("bad-state-color") },
            { "RetryFailedBrush", new OpacityValue("main-text-color") },

            // TextBox
            { "TextBoxBackgroundBrush", new OpacityValue("control-background") },
            { "TextBoxBorderBrush", new OpacityValue("control-border") },
            { "TextBoxTextBrush", new OpacityValue("main-text-color") },
            { "TextBoxCaretBrush", new OpacityValue("main-text-color") },
            { "TextBoxErrorBorderBrush", new OpacityValue("bad-state-color") },
            { "TextBoxErrorTextBrush", new OpacityValue("bad-state-color") },
            { "TextBoxLightBackgroundBrush", new OpacityValue("control-background") },
            { "TextBoxLightTextBrush", new OpacityValue("main-text-color") },         

            // ToggleButtons
            { "ToggleButtonBorderBrush", new OpacityValue("toggle-button-unchecked") },
            { "ToggleButtonUncheckedBulletBrush", new OpacityValue("toggle-button-unchecked") },
            { "ToggleButtonCheckedBulletBrush", new OpacityValue("toggle-button-checked") },
            { "ToggleButtonCheckedBrush", new OpacityValue("control-selected-color") },
            { "ToggleButtonDisabledBrush", new OpacityValue("control-border") },

            // Progress bar
            { "ProgressBarForeground", new OpacityValue("progress-bar-color") },
            { "ProgressBarBackground", new OpacityValue("progress-bar-background") },
            { "SmallProgressBarForeground", new OpacityValue("progress-bar-color") },
            { "SmallProgressBarBackground", new OpacityValue("tile-background") },

            // ComboBox
            { "ComboBoxButtonBackground", new OpacityValue("control-selected-color") },
            { "ComboBoxPopupBackground", new OpacityValue("control-background") },
            { "ComboBoxPopupBorder", new OpacityValue("control-border") },
            { "ComboBoxPopupItemText", new OpacityValue("main-text-color") },
            { "ComboBoxPopupItemSelected", new OpacityValue("main-hover-background") },
            { "ComboBoxPopupItemHover", new OpacityValue("popup-menu-hover-background") },
            { "ComboBoxBorderBrush", new OpacityValue("control-border") }
        };

        /// <summary>
        /// Precondition: dict holds a SolidColorBrush under every source name in Map and none of
        /// Map's keys yet. A missing source makes the indexer return null, so the Clone call throws
        /// NullReferenceException. A source of another type throws InvalidCastException, and a
        /// target key that already exists makes Add throw ArgumentException. An exception part way
        /// through leaves the brushes added so far in dict.
        /// </summary>
        public static void Apply(ResourceDictionary dict)
        {
            // The loop enumerates Map rather than dict, so adding entries to dict inside it does
            // not disturb the enumeration.
            foreach (var color in Map)
            {
                // The copy is needed because several keys share one source brush and the palette
                // entry must stay as it is; setting Opacity on the shared instance would change
                // every user of it. For example, SecondaryButtonBackground and
                // SecondaryButtonDisabledBackground both copy button-background, one at 1 and one
                // at 0.6, while button-background itself keeps its own opacity.
                var brush = ((SolidColorBrush) dict[color.Value.Name]).Clone();
                // The assignment replaces whatever opacity the source brush had rather than
                // multiplying it. Entries with no explicit value get 1, so a semi-transparent
                // source becomes fully opaque in the copy.
                brush.Opacity = color.Value.Opacity;
                // Add is used rather than the indexer setter, so a key that is already present
                // stops Apply with an ArgumentException instead of silently replacing an existing
                // resource.
                dict.Add(color.Key, brush);
            }
        }

        /// <summary>
        /// Pairs a palette key with the opacity for the derived brush. Being a struct, it reaches a
        /// reader as a copy, so changes to that copy do not reach Map.
        /// </summary>
        private struct OpacityValue
        {
            /// <summary>
            /// Palette resource key looked up in the target dictionary; it must name a
            /// SolidColorBrush.
            /// </summary>
            public string Name;
            /// <summary>
            /// Opacity for the copy, in WPF's range of 0 (transparent) to 1 (opaque); the table
            /// uses only 1 and 0.6.
            /// </summary>
            public double Opacity;

            /// <summary>
            /// The default of 1 keeps the copy fully opaque, which is what most table entries use;
            /// only the disabled and inactive variants pass 0.6.
            /// </summary>
            public OpacityValue(string name, double opacity = 1d)
            {
                Name = name;
                Opacity = opacity;
            }
        }
    }
}
