namespace Dalrotia.Spotlight.UI.Resources.Text {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Localization {
        
        /// <summary>
        ///   Locailzes Install button of Welcome message for Secure Browser
        /// </summary>
        internal static string WelcomePageSecureBrowserInstallBtn {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserInstallBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Locailzes dismiss buttonof Welcome message for Secure Browser
        /// </summary>
        internal static string WelcomePageSecureBrowserNotNowBtn {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserNotNowBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Locailzes Private feature name part fo Welcome message for Secure Browser
        /// </summary>
        internal static string WelcomePageSecureBrowserPrivate {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserPrivate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes Safe feature name part fo Welcome message for Secure Browser
        /// </summary>
        internal static string WelcomePageSecureBrowserSafe {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserSafe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes title of Welcome message for Secure Browser
        /// </summary>
        internal static string WelcomePageSecureBrowserTitle {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Locailzes Explore button in messages in Speedup welcome message
        /// </summary>
        internal static string WelcomePageSpeedupExploreBtn {
            get {
                return ResourceManager.GetString("WelcomePageSpeedupExploreBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes subtitle for Speedup message in welcome screen
        /// </summary>
        internal static string WelcomePageSpeedupSubtitle {
            get {
                return ResourceManager.GetString("WelcomePageSpeedupSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes title for Speedup message in welcome screen
        /// </summary>
        internal static string WelcomePageSpeedupTitle {
            get {
                return ResourceManager.GetString("WelcomePageSpeedupTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes title for welcome page after loging
        /// </summary>
        internal static string WelcomePageSubtitle {
            get {
                return ResourceManager.GetString("WelcomePageSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Locailzes Explore button in Software Updater message in welcome window
        /// </summary>
        internal static string WelcomePageSwuExploreBtn {
            get {
                return ResourceManager.GetString("WelcomePageSwuExploreBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes subtitle fo Software Updater message in welcome  Window
        /// </summary>
        internal static string WelcomePageSwuSubtitle {
            get {
                return ResourceManager.GetString("WelcomePageSwuSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes title for Software Updater message in welcome window
        /// </summary>
        internal static string WelcomePageSwuTitle {
            get {
                return ResourceManager.GetString("WelcomePageSwuTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes title for welcome
        /// </summary>
        internal static string WelcomePageTitle {
            get {
                return ResourceManager.GetString("WelcomePageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Locailzes Explore button in VPN message in welcome window
        /// </summary>
        internal static string WelcomePageVpnExploreBtn {
            get {
                return ResourceManager.GetString("WelcomePageVpnExploreBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes VPN message subtitle in welcome
        /// </summary>
        internal static string WelcomePageVpnSubtitle {
            get {
                return ResourceManager.GetString("WelcomePageVpnSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizes VPN message title in welcome
        /// </summary>
        internal static string WelcomePageVpnTitle {
            get {
                return ResourceManager.GetString("WelcomePageVpnTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Locailzes description of the Performance feagure
        /// </summary>
        internal static string WelcomePerformanceDescription {
            get {
                return ResourceManager.GetString("WelcomePerformanceDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Locailzes description of the privacy feature
        /// </summary>
        internal static string WelcomePrivacyDescription {
            get {
                return ResourceManager.GetString("WelcomePrivacyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Locailzes texts in welcome wizard screen for Security description
        /// </summary>
        internal static string WelcomeSecurityDescription {
            get {
                return ResourceManager.GetString("WelcomeSecurityDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yesterday.
        /// </summary>
        internal static string Yesterday {
            get {
                return ResourceManager.GetString("Yesterday", resourceCulture);
            }
        }
    }
}
