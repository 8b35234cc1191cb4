using System;

using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Settings;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant;
using Dalrotia.Spotlight.Service.Licensing;

using Serilog;

using DryIocAttributes;

using SettingsSections = Dalrotia.Spotlight.Common.Utils.Settings.SettingsSections;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Settings
{
    [ExportEx( "IdentityAssistant", typeof( ISettingsProvider ) )]
    public class IdentityAssistantSettingsProvider : SettingsProviderBase
    {
        private static readonly SettingsMap SettingsMap = new SettingsMap
                                                          {
                                                              ["ShowInSmartScan"] = new SettingInfo { DefaultValue = false },
                                                              ["IsMonitoringEnabled"] = new SettingInfo { DefaultValue = false }
                                                          };

        private readonly ILogger _logger = LoggerFactory.GetLogger< IdentityAssistantSettingsProvider >();
        private readonly ILicenseProvider _license;
        private readonly IBreachMonitorServiceWrapper _breachMonitor;
        private readonly IIdentityAssistantLicense _identityAssistantLicense;
        private readonly IGlobalSettings _settings;
        private readonly ITaskRunner _taskRunner;

        public IdentityAssistantSettingsProvider( ILicenseProvider license, IBreachMonitorServiceWrapper breachMonitor,
                                                  IIdentityAssistantLicense identityAssistantLicense, IGlobalSettings settings, ITaskRunner taskRunner )
            : base( settings, SettingsMap, SettingsSections.Apps )
        {
            _license = license;
            _breachMonitor = breachMonitor;
            _identityAssistantLicense = identityAssistantLicense;
            _settings = settings;
            _taskRunner = taskRunner;
        }

        public override string Key => "IdentityAssistant";

        public override T GetSetting< T >( string name )
        {
            _logger.Debug( "Get setting {Name}", name );

            // Names other than these two return default(T) instead of throwing, unlike SetSetting.
            switch( name )
            {
                case "ShowInSmartScan":
                    var shouldShow = ShouldShowInSmartScan();
                    _logger.Debug( "GetSetting: ShowInSmartScan {IsShown}", shouldShow );
                    return Convert< T >( shouldShow );

                case "IsMonitoringEnabled":
                    // Blocks on the async subscription check until it completes.
                    return Convert< T >( _breachMonitor.IsSubscribedAsync().Result );
            }

            return default( T );
        }

        public override bool SetSetting< T >( string name, T value )
        {
            _logger.Debug( "Set setting {Name} to {Value}", name, value );

            switch( name )
            {
                case "ShowInSmartScan":
                    // Stored inverted: the setting is "show", but the persisted key is
                    // "ExcludeBreachMonitor", so true writes false.
                    return _settings.Write( SettingsSections.SmartScan, "ExcludeBreachMonitor",
                                            !Convert< bool >( value ) );

                case "IsMonitoringEnabled":
                    if( Convert< bool >( value ) )
                    {
                        // Fire-and-forget; true is returned before the subscription change
                        // completes, and its failures are not reported here.
                        _breachMonitor.SubscribeAsync();
                    }
                    else
                    {
                        _breachMonitor.UnsubscribeAsync();
                    }

                    return true;
            }

            throw new NotSupportedException();
        }

        public override T Reset< T >( string name )
        {
            _logger.Debug( "Reset setting {Name}", name );

            switch( name )
            {
                case "ShowInSmartScan":
                    // Deleting the key makes ShouldShowInSmartScan fall back to not excluded,
                    // which means shown.
                    _settings.Delete( SettingsSections.SmartScan, "ExcludeBreachMonitor" );
                    break;

                case "IsMonitoringEnabled":
                    _breachMonitor.UnsubscribeAsync();
                    break;
            }

            return default( T );
        }

        /// <summary>
        /// Direct cast; T must match the boxed type exactly (bool here), otherwise
        /// InvalidCastException.
        /// </summary>
        private T Convert< T >( object value ) => ( T ) value;

        private bool ShouldShowInSmartScan()
        {
            var license = _license.GetMainLicense();
            var hasPrimeOrTrialLicense = license.IsPrime() || license.IsTrial();
            // Run on a thread-pool thread before blocking so the async call does not need the
            // caller's context to finish.
            var hasIdentityAssistantLicense = _taskRunner.RunOnThreadPoolThread( () => _identityAssistantLicense.HasStandaloneLicenseAsync() ).GetAwaiter().GetResult();
            _logger.Debug( "ShouldShowInSmartScan: PrimeOrTrial {PT}, IA {Ia}", hasPrimeOrTrialLicense, hasIdentityAssistantLicense );

            // Only licensed users can hide the entry; without a Prime, trial or standalone licence
            // the stored preference is ignored and it is always shown.
            if( hasPrimeOrTrialLicense || hasIdentityAssistantLicense )
            {
                return !_settings.Read( SettingsSections.SmartScan, "ExcludeBreachMonitor", false );
            }

            _logger.Debug( "User is not licensed, should always show in Smart Scan" );

            return true;
        }
    }
}
