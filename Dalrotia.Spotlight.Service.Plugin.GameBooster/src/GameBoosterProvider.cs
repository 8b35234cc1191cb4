/*
 * Exposes the game booster's on/off state, its availability and messaging with the user agent, all
 * backed by the settings host under the "GameBooster" provider key. The on/off value is kept only
 * in the "IsFeatureOn" setting. Reads and writes go through the settings host, and changes come
 * back through its SettingsChanged event, which this class turns into its own FeatureStateChanged
 * and GameBoosterSettingChanged events. Availability requires both the product feature set and the
 * license. Messages to the user agent go through delegates that another component registers.
 */
namespace Dalrotia.Spotlight.Service.Plugin.GameBooster
{
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Licensing;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Interface.Services.Systray;
    using Dalrotia.Spotlight.Common.Utils.Features;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
    using Dalrotia.Spotlight.Service.Core.Features;
    using Dalrotia.Spotlight.Service.Core.Services;
    using Dalrotia.Spotlight.Service.Core.Services.Systray.GameBooster;
    using DryIocAttributes;
    using System;
    using System.Linq;
    using IGameBoosterProvider = Core.Services.Systray.GameBooster.IGameBoosterProvider;

    /// <summary>
    /// The export uses the alias declared above, so the container registers this class under the
    /// Core.Services.Systray.GameBooster interface.
    /// </summary>
    [ExportEx(typeof(IGameBoosterProvider))]
    public class GameBoosterProvider : IGameBoosterProvider
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<GameBoosterProvider>();

        private readonly ISettingsServiceHost _settingsService;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IProductFeatureSet _featureSet;

        /// <summary>
        /// Both delegate fields are null until their Register method is called. A later
        /// registration overwrites the earlier one.
        /// </summary>
        private NotifyUserAgentConnectionStatus _notifyUserAgentConnectionStatusDelegate;
        private SendUserAgentData _sendUserAgentDataDelegate;

        public GameBoosterProvider(ISettingsServiceHost settingsService, ILicenseFeatureProvider licenseFeatureProvider, IProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
            _licenseFeatureProvider = licenseFeatureProvider;
            this._settingsService = settingsService;
            // Subscribing here means setting changes are handled from construction onward, even
            // before anyone subscribes to this class's events.
            _settingsService.SettingsChanged += OnSettingChanged;
        }

        public event EventHandler FeatureStateChanged;

        public event EventHandler<GameBoosterSettingsChangeArgs> GameBoosterSettingChanged;

        /// <summary>
        /// Event emitted when SDK's state changes
        /// </summary>
        public event EventHandler<GameBoosterEngineStateChangedArgs> EngineStateChanged;

        /// <summary>
        /// Event emitted when SDK has to send message from SA to user level
        /// </summary>
        public event EventHandler<GameBoosterNotifyAgentArgs> ReceivedSystemAgentData;

        /// <summary>
        /// Lets other components raise EngineStateChanged through this provider. With no
        /// subscribers, the null-conditional invoke does nothing.
        /// </summary>
        public void RaiseEngineStateChanged(GameBoosterEngineStateChangedArgs gameBoosterEngineStateChangedArgs)
        {
            EngineStateChanged?.Invoke(this, gameBoosterEngineStateChangedArgs);
        }

        public void RaiseReceivedSystemAgentData(GameBoosterNotifyAgentArgs gameBoosterNotifyAgentArgs)
        {
            ReceivedSystemAgentData?.Invoke(this, gameBoosterNotifyAgentArgs);
        }

        public bool NotifyUserAgentConnectionStatus(GameBoosterConnectionStatusArgs args)
        {
            // Until a delegate is registered, calls return false and nothing is forwarded.
            if (_notifyUserAgentConnectionStatusDelegate != null)
            {
                return _notifyUserAgentConnectionStatusDelegate(args);
            }

            return false;
        }

        /// <summary>
        /// Works like NotifyUserAgentConnectionStatus. It returns false while no delegate is
        /// registered, and otherwise returns whatever the delegate returns.
        /// </summary>
        public bool SendUserAgentData(GameBoosterNotifyAgentArgs args)
        {
            if (_sendUserAgentDataDelegate != null)
            {
                return _sendUserAgentDataDelegate(args);
            }

            return false;
        }

        /// <summary>
        /// Reads the stored setting on every call, with no caching. It does not check availability,
        /// so it can return true while GetFeatureStatus reports NotAvailable.
        /// </summary>
        public bool IsFeatureOn()
        {
            return GetFeatureOnSettingVal();
        }

        /// <inheritdoc cref="IGameBoosterFeatureManager.TurnOnGameBooster"/>
        public bool TurnOnGameBooster()
        {
            _logger.Verbose("Turn on game booster feature");
            // Returns true only when the settings host answers Ok. Any resulting change is then
            // reported through OnSettingChanged, not by this method.
            return SetFeatureOnSettingVal(true);
        }

        /// <inheritdoc cref="IGameBoosterFeatureManager.TurnOffGameBooster"/>
        public bool TurnOffGameBooster()
        {
            _logger.Verbose("Turn off game booster feature");
            return SetFeatureOnSettingVal(false);
        }

        /// <inheritdoc cref="IGameBoosterFeatureManager.IsFeatureAvailable"/>
        public bool IsFeatureAvailable()
        {
            // Both the product feature set and the license must allow the feature. If either does
            // not, it reports as not available.
            return _featureSet.Contains("IntegratedGameBooster") == true && _licenseFeatureProvider.HasFeature(LicenseFeature.GameBooster);
        }

        /// <summary>
        /// Availability is checked first. For example, a licensed product with IsFeatureOn false
        /// returns Available, while an unlicensed one returns NotAvailable whatever the setting
        /// holds.
        /// </summary>
        public GameBoosterFeatureStatus GetFeatureStatus()
        {
            if (!IsFeatureAvailable())
            {
                return GameBoosterFeatureStatus.NotAvailable;
            }

            // Available means licensed but switched off. On means licensed and switched on.
            if (!IsFeatureOn())
            {
                return GameBoosterFeatureStatus.Available;
            }

            return GameBoosterFeatureStatus.On;
        }

        /// <inheritdoc cref="IGameBoosterProvider.RegisterNotifyUserAgentConnectionStatusDelegate"/>
        public void RegisterNotifyUserAgentConnectionStatusDelegate(NotifyUserAgentConnectionStatus delegateFunc)
        {
            // Registering replaces any earlier delegate. Only the last one is called.
            _notifyUserAgentConnectionStatusDelegate = delegateFunc;
        }

        /// <inheritdoc cref="IGameBoosterProvider.RegisterSendUserAgentDataDelegate"/>
        public void RegisterSendUserAgentDataDelegate(SendUserAgentData delegateFunc)
        {
            // Passing null here makes SendUserAgentData return false again.
            _sendUserAgentDataDelegate = delegateFunc;
        }

        private void OnSettingChanged(object sender, Dalrotia.Spotlight.Common.Interface.Arguments.SettingsChangedArgs args)
        {
            // This event is never unsubscribed
            if (!args.SettingsProviderKey.Equals("GameBooster") || !IsFeatureAvailable())
            {
                // Changes under other provider keys are ignored. Changes that arrive while the
                // feature is unavailable raise no events and are not replayed later.
                return;
            }

            // FeatureStateChanged fires only for the IsFeatureOn key. GameBoosterSettingChanged
            // fires for every change and carries the current on/off value.
            if (args.Names.Contains("IsFeatureOn"))
            {
                FeatureStateChanged?.Invoke(this, EventArgs.Empty);
            }

            // The on/off value is read again from the settings host here, so it reflects the
            // stored value at the time of the event, even when only other settings changed.
            GameBoosterSettingChanged?.Invoke(this, new GameBoosterSettingsChangeArgs() { SettingNames = args.Names, IsFeatureOn = GetFeatureOnSettingVal() });
        }

        private bool GetFeatureOnSettingVal()
        {
            var getIsFeatureOnArgs = new GetSettingArgs() { Name = "IsFeatureOn" };
            getIsFeatureOnArgs.SettingsProviderKey = "GameBooster";
            // The provider key and name must match the ones used in SetFeatureOnSettingVal and
            // OnSettingChanged. Otherwise reads, writes and change events would refer to different
            // settings.
            return _settingsService.GetSetting<bool>(getIsFeatureOnArgs).Value;
        }

        private bool SetFeatureOnSettingVal(bool isOn)
        {
            _logger.Verbose("Setting FeatureOn Value {IsOn}", isOn);
            var setFeatureArgs = new SetSettingArgs<bool>()
            {
                Name = "IsFeatureOn",
                Value = isOn
            };
            // The key is set after the object initializer, but before the call, so the write goes
            // to the same "GameBooster" provider that GetFeatureOnSettingVal reads.
            setFeatureArgs.SettingsProviderKey = "GameBooster";
            // Only an Ok response counts as success. Any other response returns false.
            return _settingsService.SetSetting(setFeatureArgs).Response == EResponse.Ok;
        }
    }
}
