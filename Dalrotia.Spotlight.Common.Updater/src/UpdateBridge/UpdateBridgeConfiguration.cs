/*
 * Base for per-product update bridge configurations. Every request goes to the same bridge URL
 * with method "getUpdateUrl" and API version 1. Subclasses supply the parameters through GetParams
 * and can disable checks by overriding IsEnabled. GetProductLanguage gives subclasses the UI
 * language stored in the registry.
 */
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    internal abstract class UpdateBridgeConfiguration : IUpdateBridgeConfiguration
    {
        private readonly IRegistry _registry;

        /// <summary>
        /// Called anew on each CreateRequestCommand, so every request gets fresh parameters.
        /// </summary>
        protected abstract CommandParams GetParams();

        public System.Uri UpdateBridgeUrl => ProductDefinitions.UpdateBridgeUrl;

        public UpdateBridgeConfiguration(IRegistry registry)
        {
            _registry = registry;
        }

        public UpdateBridgeCommand CreateRequestCommand()
        {
            return new UpdateBridgeCommand
            {
                ApiVersion = 1,
                Method = "getUpdateUrl",
                CommandParams = GetParams()
            };
        }

        /// <summary>
        /// Enabled by default; UpdateBridge skips a configuration whose value is false without
        /// sending a request.
        /// </summary>
        public virtual bool IsEnabled => true;

        /// <summary>
        /// Reads the UI language from the user's UserInterface settings key, falling back to "en-US" when
        /// absent.
        /// </summary>
        protected string GetProductLanguage()
        {
            // The subkey is the user key joined with the UserInterface section name using the file
            // path separator.
            var regSubKey = Path.Combine(ProductDefinitions.UserRegKey, SettingsSections.UserInterface.ToString());
            return _registry.GetStringValue(regSubKey, "UiLanguage", "en-US", false);
        }
    }
}
