/*
 * Lets clients read, write and reset settings held by keyed providers. Each public call looks up a
 * provider, works through it, and answers OK or NOK; exceptions are caught, logged and answered
 * NOK. A write that changes something raises SettingsChanged, which the constructor forwards to
 * clients through SendEvent, and records the change with the event tracker. Providers can also
 * raise their own change event, which is relayed the same way. A thread-static flag lets a write
 * see whether its provider already announced the change, so the change is announced once.
 * Providers are subscribed when looked up, and unsubscribed and disposed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DryIoc;

using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Telemetry;

using Serilog;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Interface;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(ISettingsServiceHost))]
    public class HostSettingsService : HostBaseService, ISettingsServiceHost
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostSettingsService>();
        private readonly IEventTracker _eventTracker;
        /// <summary>
        /// Built from the injected pairs, so ToDictionary throws on a duplicate key and
        /// construction fails. Each Lazy builds its provider only when GetSettingsProvider first
        /// reads its Value.
        /// </summary>
        private readonly Dictionary<string, Lazy<ISettingsProvider>> _settingsProviders;

        // Set when a provider reports a change itself during a write, so that write is not
        // reported a second time by this class.
        [ThreadStatic] private static bool _relayed;

        protected override Type ClientServiceType => typeof(ISettingsServiceClient);

        public event EventHandler<SettingsChangedArgs> SettingsChanged;


        public HostSettingsService(IHostCommunicationService communicationService, IEventTracker eventTracker,
            IEnumerable<KeyValuePair<string, Lazy<ISettingsProvider>>> settingsProviders)
            : base(communicationService)
        {
            _eventTracker = eventTracker;
            _settingsProviders = settingsProviders.ToDictionary(k => k.Key, k => k.Value);

            // Every SettingsChanged, whether raised by a write here or relayed from a provider,
            // reaches clients under the event's name through this handler.
            SettingsChanged += (sender, result) => SendEvent(nameof(SettingsChanged), result);
        }

        // this set method can handle one setting at the time. Best and default use is to change a 
        // single setting.
        public DefaultResponse SetSetting<T>(SetSettingArgs<T> args)
        {
            try
            {
                var settingsProvider = GetSettingsProvider(args.SettingsProviderKey);
                return settingsProvider.Match(settingsProvider =>
                {
                    var currentValue = settingsProvider.GetSetting<T>(args.Name);

                    // When the requested value equals the stored one, nothing is written, no event
                    // is raised and nothing is tracked, yet the answer is still OK.
                    if (!args.Value.Equals(currentValue))
                    {
                        // Must be cleared before the provider call. Because the flag is
                        // thread-static, it is set only if the provider raises its event on this
                        // thread during SetSetting, through OnSettingsChanged.
                        _relayed = false;
                        if (!settingsProvider.SetSetting(args.Name, args.Value))
                            return new DefaultResponse {Response = EResponse.NOK};

                        // If the provider's own event was already relayed, raising it again here
                        // would notify clients twice.
                        if (!_relayed)
                            SettingsChanged?.Invoke(
                            this, new SettingsChangedArgs
                            {
                                SettingsProviderKey = args.SettingsProviderKey,
                                Names = new[] { args.Name }
                            });

                        // Tracking runs whether the change was relayed or raised here, so each
                        // changed write is tracked once.
                        _eventTracker.SettingChanged(args.ToTrackingProperties());
                    }
                    return new DefaultResponse {Response = EResponse.OK};
                }, () => new DefaultResponse() { Response = EResponse.NOK });
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't set setting for provider: {SettingsProviderKey}, setting: {Name}",
                    args.SettingsProviderKey, args.Name);
                return new DefaultResponse {Response = EResponse.NOK};
            }
        }

        public GetSettingResponse<T> GetSetting<T>(GetSettingArgs args)
        {
            try
            {
                

                var settingsProvider = GetSettingsProvider(args.SettingsProviderKey);
                return settingsProvider.Match(settingsProvider => new GetSettingResponse<T>
                {
                    Response = EResponse.OK,
                    Value = settingsProvider.GetSetting<T>(args.Name)
                }, () => new GetSettingResponse<T>() { Response = EResponse.NOK });
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't get setting for provider: {SettingsProviderKey}, setting: {Name}",
                    args.SettingsProviderKey, args.Name);
                return new GetSettingResponse<T> {Response = EResponse.NOK};
            }
        }

        public DefaultResponse SetSettingsCollection(SetSettingsCollectionArgs args)
        {
            try
            {
                var settingsProvider = GetSettingsProvider(args.SettingsProviderKey);
                return settingsProvider.Match(settingsProvider =>
                {

                    var oldSettings = settingsProvider.GetSettingsCollection();

                    // Keeps only the settings that differ from the stored ones. For example, with
                    // old A=1, B=2 and requested A=1, B=3, C=5, the list holds B and C.
                    var newSettings = args.Value
                        .Where(item =>
                        {
                            var value = oldSettings
                                .FirstOrDefault(it => it.Name == item.Name)?.Value;

                            // A name missing from the old collection gives null and is kept, and
                            // so is one whose stored value is null.
                            return value == null || !value.Equals(item.Value);
                        }).ToList();

                    
                    _relayed = false;
                    // The provider is called even when the filtered list is empty. In that case
                    // the event that follows carries an empty Names array.
                    if (!settingsProvider.SetSettingsCollection(newSettings))
                    {
                        return new DefaultResponse {Response = EResponse.NOK};
                    }

                    if (!_relayed)
                        SettingsChanged?.Invoke(
                        this, new SettingsChangedArgs
                        {
                            SettingsProviderKey = args.SettingsProviderKey,
                            Names = newSettings.Select(setting => setting.Name).ToArray()
                        });

                    // Tracking properties are built from args, so its Value is first replaced with
                    // the filtered list. This also changes the caller's args object.
                    args.Value = newSettings;
                    foreach (var trackingProperties in args.ToTrackingProperties())
                    {
                        _eventTracker.SettingChanged(trackingProperties);
                    }
                    return new DefaultResponse { Response = EResponse.OK };
                }, () => new DefaultResponse() {Response = EResponse.NOK});
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error setting SettingsCollection for provider: {SettingsProviderKey}",
                    args.SettingsProviderKey);
            }

            // Reached only after an exception is caught, because both Match branches return.
            return new DefaultResponse() {Response = EResponse.NOK};
        }

        public GetSettingsCollectionResponse GetSettingsCollection(GetSettingsCollectionArgs args)
        {
            try
            {
                var settingsProvider = GetSettingsProvider(args.SettingsProviderKey);
                return settingsProvider.Match(settingsProvider =>
                new GetSettingsCollectionResponse
                {
                    Response = EResponse.OK,
                    Value = settingsProvider.GetSettingsCollection()
                }, () => new GetSettingsCollectionResponse() { Response = EResponse.NOK });
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error getting SettingsCollection for provider: {SettingsProviderKey}",
                    args.SettingsProviderKey);

                return new GetSettingsCollectionResponse() {Response = EResponse.NOK};
            }
        }

        public ResetSettingsResponse<T> Reset<T>(ResetSettingArgs args)
        {
            try
            {
                var settingsProvider = GetSettingsProvider(args.SettingsProviderKey);
                // The answer carries whatever value the provider's Reset<T> returns for the name.
                return settingsProvider.Match(settingsProvider =>new ResetSettingsResponse<T>
                {
                    Response = EResponse.OK,
                    Value = settingsProvider.Reset<T>(args.Name)
                }, () => new ResetSettingsResponse<T>() { Response = EResponse.NOK});
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error getting SettingsCollection for provider: {SettingsProviderKey}",
                    args.SettingsProviderKey);

                return new ResetSettingsResponse<T> {Response = EResponse.NOK};
            }
        }

        public void Dispose()
        {
            // Only providers whose Lazy was already created are handled, so Dispose never builds a
            // provider just to dispose it.
            foreach (var settingsProvider in _settingsProviders.Where(kvp => kvp.Value.IsValueCreated)
                .Select(kvp => kvp.Value.Value))
            {
                settingsProvider.SettingsChanged -= OnSettingsChanged;
                (settingsProvider as IDisposable)?.Dispose();
            }
        }

        private Maybe<ISettingsProvider> GetSettingsProvider(string key)
        {
            // A null or empty key gives None, which every caller turns into a NOK response.
            if (string.IsNullOrEmpty(key))
            {
                _logger.Error("Requested undefined settings provider {Key}", key);
                return Maybe.None;
            }

            try
            {
                // An unknown key throws KeyNotFoundException. It is not caught here, so the
                // calling method's catch logs it and answers NOK.
                var provider = _settingsProviders[key].Value;
                // This runs on every lookup. Removing before adding keeps a single
                // OnSettingsChanged subscription per provider.
                provider.SettingsChanged -= OnSettingsChanged;
                provider.SettingsChanged += OnSettingsChanged;
                return Maybe.Some(provider);
            }
            catch (ContainerException e) when (e.Error == Error.ContainerIsDisposed)
            {
                // A ContainerException for a disposed container, raised while getting the
                // provider, is logged as a warning and answered with None.
                _logger.Warning("Failed to get settings provider: {Message}", e.Message);
                return Maybe.None;
            }
        }

        private void OnSettingsChanged(object sender, string[] names)
        {
            // The sender is cast directly, so the event carries the key of the provider that
            // raised it.
            var settingsProvider = (ISettingsProvider) sender;
            // Tells a SetSetting or SetSettingsCollection running on this thread that its change
            // has already been announced.
            _relayed = true;
            SettingsChanged?.Invoke(
                this, new SettingsChangedArgs
                {
                    SettingsProviderKey = settingsProvider.Key,
                    Names = names
                });
        }
    }
}
