/*
 * Offers the AV migration notification page once a migration timestamp value exists in the
 * registry under the product's Migration key, unless the user settings already mark the
 * notification as shown. Only the value's presence is checked, never its content.
 */
using Serilog;
using Dalrotia.Functional;
using DryIocAttributes;

using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.UpdateNotification
{
    [ExportEx(typeof(IStartPageVariantLogic))]
    internal sealed class AvMigrationNotificationPageLogic : IStartPageVariantLogic
    {
        private readonly IRegistry _registry;
        /// <summary>
        /// The path is built from the product's base registry key, so the check follows whatever
        /// that key is.
        /// </summary>
        private readonly string _migrationRegistryPath =
            $@"{ProductDefinitions.RegKey}\Migration";
        public const string AvMigrationTimestampValueName = "AvMigrationTimestamp";

        private readonly ILogger _logger = LoggerFactory.GetLogger<AvMigrationNotificationPageLogic>();

        public AvMigrationNotificationPageLogic(IRegistry registry)
        {
            _registry = registry;
        }

        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            if (!AreConditionsMet(userSettings))
            {
                return Maybe.None;
            }

            return StartPageType.AvMigrationNotification;
        }

        private bool AreConditionsMet(ISettings userSettings)
        {
            // The shown flag is checked first, so the registry is not consulted once the page has
            // been displayed.
            if (WasAlreadyShown(userSettings))
            {
                _logger.Debug("EndpointProtection notification already shown.");
                return false;
            }
            return WasAvMigrated();
        }

        private bool WasAlreadyShown(ISettings userSettings)
        {
            // Once this TransientState flag reads true, the variant offers nothing.
            return userSettings.Read<bool>(SettingsSections.TransientState, "AvMigrationNotificationShown");
        }

        private bool WasAvMigrated()
        {
            return _registry.ContainsValue(_migrationRegistryPath, AvMigrationTimestampValueName);
        }
    }
}
