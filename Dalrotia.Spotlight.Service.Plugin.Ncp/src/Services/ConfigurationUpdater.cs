/*
 * Keeps a shared IOxygenConfiguration up to date for the NCP plugin and reports whether it is
 * usable. Start first copies product constants and stored NCP settings into the configuration. It
 * then connects a feed that takes the initial token from the token provider plus every later token
 * from the token feed. Each token rewrites AccessToken and EndpointId on the same configuration
 * object, and the feed turns that into a bool that is true only when both are non-empty.
 * Subscribers see that bool only when it changes, and nothing flows until Start calls Connect.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using global::Dalrotia.Functional;
    using global::Dalrotia.Oxygen.Common;
    using global::Dalrotia.Spotlight.Common.Utils;
    using global::Dalrotia.Spotlight.Common.Utils.Logging;
    using global::Dalrotia.Spotlight.Common.Utils.Reactive;
    using global::Dalrotia.Spotlight.Common.Utils.Settings;
    using global::Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
    using global::Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
    using global::Dalrotia.Spotlight.Service.Core.Interface.Settings;
    using global::DryIocAttributes;
    using global::Serilog;

    [ExportEx(typeof(IConfigurationUpdater))]
    [ExportEx(typeof(IConfigurationUpdateFeed))]
    internal class ConfigurationUpdater : IConfigurationUpdater, IConfigurationUpdateFeed, IDisposable {
        private readonly ILogger _logger;
        private readonly IOxygenConfiguration _configuration;
        private readonly IBackendDeviceIdProvider _backendDeviceIdProvider;
        private readonly IGlobalSettings _settings;
        /// <summary>
        /// Connectable, so building it in the constructor does no work; the token request and the
        /// token-feed subscription begin only when Start connects it.
        /// </summary>
        private readonly IConnectableObservable<bool> _configurationUpdateFeed;
        /// <summary>
        /// Connection returned by Connect, null until Start has run; disposing it in Stop or
        /// Dispose ends token processing.
        /// </summary>
        private IDisposable _configurationUpdateConnection;

        public ConfigurationUpdater(
            IOxygenConfiguration configuration,
            IOAuthTokenFeed oAuthTokenFeed,
            IOAuthTokenProvider tokenProvider,
            IBackendDeviceIdProvider backendDeviceIdProvider,
            IGlobalSettings settings) 
        {
            this._logger = LoggerFactory.GetLogger<global::Dalrotia.Oxygen.Ncp.NcpService>();
            this._configuration = configuration;
            this._backendDeviceIdProvider = backendDeviceIdProvider;
            this._settings = settings;
            // FromAsync is cold, so GetTokenAsync is called when the feed is connected, and its
            // token is merged with later pushes from the token feed; both go through the same
            // UpdateConfiguration step.
            this._configurationUpdateFeed = Observable.Merge(Observable.FromAsync(tokenProvider.GetTokenAsync), oAuthTokenFeed)
                .Select(UpdateConfiguration)
                .Do(x => this._logger.Debug("extracted Device Id from AccessToken: {EndpointId}", x.EndpointId))
                .Select(x => !string.IsNullOrEmpty(x.EndpointId) && !string.IsNullOrEmpty(x.AccessToken))
                .Do(x => this._logger.Debug("Config update, valid = {Valid}", x))
                .DistinctUntilChanged()
                .ReplayLatest();
        }

        /// <summary>
        /// Static values and settings are written before Connect so the configuration already holds
        /// them when the first token is processed.
        /// </summary>
        public void Start() {
            this.InitializeStaticProperties();
            this.InitializeSettings();
            this._configurationUpdateConnection = this._configurationUpdateFeed.Connect();
        }

        public void Stop() => this._configurationUpdateConnection?.Dispose();

        /// <summary>
        /// Subscribers attach to the connectable feed and receive values only once Start has
        /// connected it.
        /// </summary>
        public IDisposable Subscribe(IObserver<bool> observer) => this._configurationUpdateFeed.Subscribe(observer);

        public void Dispose() => this._configurationUpdateConnection?.Dispose();

        private IOxygenConfiguration UpdateConfiguration(OAuthToken token)
        {
            // EndpointId is overwritten on every token, so a token without a device id replaces
            // any id set by an earlier token.
            var endpointId = _backendDeviceIdProvider.ExtractDeviceId(token);
            _configuration.AccessToken = token.AccessToken;
            _configuration.EndpointId = endpointId.ValueOrEmptyString();
            return _configuration;
        }

        private void InitializeStaticProperties()
        {
            // Product values come from fixed definitions and are the same on every Start; the
            // configuration logs through this updater's logger.
            this._configuration.Logger = this._logger;
            this._configuration.StoragePath = ProductDefinitions.AppPath;
            this._configuration.RegistryPath = ProductDefinitions.RegKey;
            this._configuration.ProductName = $"{ProductDefinitions.CompanyName} {ProductDefinitions.ProductName}";
            this._configuration.ProductVersion = ProductDefinitions.Version;
        }

        private void InitializeSettings()
        {
            // All reads share one try block: if any step throws, for example new Uri on a
            // malformed server string, the remaining settings and the summary log are skipped and
            // only the error is logged.
            try 
            {
                this._logger.Verbose("Initialize NCP Settings");

                // Each Read passes the value to Match's first branch when the setting exists and
                // calls the second branch when it does not; in that second case the configuration
                // keeps whatever value it already holds, and that value is only logged.
                this._settings.Read<bool>(SettingsSections.Ncp, NcpSettingsNames.ShowNcpAlertInline)
                    .Match(
                        enabled => 
                        {
                            this._configuration.SetConfig(OxygenConfigNames.ShowNcpAlertInline, enabled);
                        },
                        () => {
                            this._logger.Verbose(
                                "{Setting} not specified, using default {Default}",
                                NcpSettingsNames.ShowNcpAlertInline,
                                this._configuration.GetConfig(OxygenConfigNames.ShowNcpAlertInline, false));
                        });

                this._settings.Read<string>(SettingsSections.Ncp, NcpSettingsNames.CaptureProductEventUri)
                    .Match(
                        server => 
                        {
                            this._configuration.SetConfig(OxygenConfigNames.CaptureProductEventUri, server);
                        },
                        () => {
                            this._logger.Verbose(
                                "{Setting} not specified, using default {Default}",
                                NcpSettingsNames.CaptureProductEventUri,
                                OxygenConfigDefaults.CpeServer);
                        });
                
                this._settings.Read<string>(SettingsSections.Ncp, NcpSettingsNames.SpocServer).Match(
                    server =>
                    {
                       // Exact, case-sensitive comparison: only this one stored value is swapped
                       // for the push host before conversion; any other string, including the same
                       // host with a trailing slash, is used as is.
                       if(server == "https://spoc.vendor.example")
                       {
                            server = "https://spocpush.vendor.example";
                            this._logger.Debug("NCP Setting Spoc domain updated to spocpush");
                       }

                        // new Uri throws on a relative or malformed string, which aborts the rest
                        // of InitializeSettings through the outer catch.
                        this._configuration.SpocDomain = new Uri(server);
                    },
                    () => {
                        this._logger.Verbose(
                            "{Setting} not specified, using default {Default}",
                            NcpSettingsNames.SpocServer,
                            this._configuration.SpocDomain.AbsoluteUri);
                    });

                this._settings.Read<string>(SettingsSections.Ncp, NcpSettingsNames.MtsServer).Match(
                    server => {
                        this._configuration.MtsDomain = new Uri(server);
                    },
                    () => {
                        this._logger.Verbose(
                            "{Setting} not specified, using default {Default}",
                            NcpSettingsNames.MtsServer,
                            this._configuration.MtsDomain.AbsoluteUri);
                    });

                this._settings.Read<string>(SettingsSections.Ncp, NcpSettingsNames.NcpServer).Match(
                    server => {
                        this._configuration.NcpDomain = new Uri(server);
                    },
                    () => {
                        this._logger.Verbose(
                            "{Setting} not specified, using default {Default}",
                            NcpSettingsNames.NcpServer,
                            this._configuration.NcpDomain.AbsoluteUri);
                    });

                this._settings.Read<int>(SettingsSections.Ncp, NcpSettingsNames.ClientTimeout).Match(
                    timeout => {
                        // The stored number is seconds: 90 becomes a 1.5 minute timeout.
                        this._configuration.ClientTimeout = TimeSpan.FromSeconds(timeout);
                    },
                    () => {
                        // Unlike most settings, a missing value here does not keep the
                        // configuration's own value but forces 5.5 minutes, logged as 330 seconds.
                        this._configuration.ClientTimeout = TimeSpan.FromMinutes(5.5);
                        this._logger.Verbose(
                            "{Setting} not specified, using default {Default}",
                            NcpSettingsNames.ClientTimeout,
                            this._configuration.ClientTimeout.TotalSeconds);
                    });

                this._settings.Read<int>(SettingsSections.Ncp, NcpSettingsNames.BackendTimeout).Match(
                    timeout => {
                        this._configuration.BackendTimeout = TimeSpan.FromSeconds(timeout);
                    },
                    () => {
                        // Also forced when missing: 5 minutes, logged as 300 seconds.
                        this._configuration.BackendTimeout = TimeSpan.FromMinutes(5);
                        this._logger.Verbose(
                            "{Setting} not specified, using default {Default}",
                            NcpSettingsNames.BackendTimeout,
                            this._configuration.BackendTimeout.TotalSeconds);
                    });

                this._settings.Read<int>(SettingsSections.Ncp, NcpSettingsNames.ConnectDelay).Match(
                    timeout => {
                        // Seconds as well; when missing, the configuration's existing delay is
                        // kept.
                        this._configuration.ConnectDelay = TimeSpan.FromSeconds(timeout);
                    },
                    () => {
                        this._logger.Verbose(
                            "{Setting} not specified, using default {Default}",
                            NcpSettingsNames.ConnectDelay,
                            this._configuration.ConnectDelay.TotalSeconds);
                    });

                this._settings.Read<int>(SettingsSections.Ncp, NcpSettingsNames.TelemetryRetryCount).Match(
                    count => {
                        this._configuration.MaxTelemetryRetryCount = count;
                    },
                    () => {
                        this._logger.Verbose(
                            "{Setting} not specified, using default {Default}",
                            NcpSettingsNames.TelemetryRetryCount,
                            this._configuration.MaxTelemetryRetryCount);
                    });

                this._settings.Read<int>(SettingsSections.Ncp, NcpSettingsNames.MaxStorageSizeMB).Match(
                    size => {
                        // Stored as long, matching the long default that the GetConfig reads in
                        // this class use for the same key.
                        this._configuration.SetConfig(OxygenConfigNames.MaxStorageSizeMB, (long)size);
                    },
                    () => {
                        this._logger.Verbose(
                            "{Setting} not specified, using default {Default}",
                            NcpSettingsNames.MaxStorageSizeMB,
                            this._configuration.GetConfig(OxygenConfigNames.MaxStorageSizeMB, (long)OxygenConfigDefaults.MaxStorageSizeMB));
                    });

                this._settings.Read<string>(SettingsSections.Ncp, NcpSettingsNames.TelemtryServers).Match(
                    servers =>
                    {
                        // An empty result means the string was blank or at least one entry failed
                        // to parse; in both cases the configured server list is left untouched.
                        var telemetryServers = this.ParseTelemetryServers(servers);
                        if (telemetryServers.Count > 0)
                        {
                            this._configuration.TelemetryServers = telemetryServers;
                        }
                        else 
                        {
                            this._logger.Warning("{Setting} specified, but an empty list was returned. using defaults {Servers}", NcpSettingsNames.TelemtryServers, string.Join(", ", this._configuration.TelemetryServers));
                        }
                    },
                    () => {
                        this._logger.Verbose(
                            "{Setting} not specified, using defaults {Servers}",
                            NcpSettingsNames.TelemtryServers,
                            string.Join(", ", this._configuration.TelemetryServers));
                    });


                // Logs the effective values after all settings are applied, whether they came from
                // the settings store, a forced default or the configuration's own values.
                this.LogConfigValue(NcpSettingsNames.SpocServer, this._configuration.SpocDomain.AbsoluteUri);
                this.LogConfigValue(NcpSettingsNames.MtsServer, this._configuration.MtsDomain.AbsoluteUri);
                this.LogConfigValue(NcpSettingsNames.NcpServer, this._configuration.NcpDomain.AbsoluteUri);
                this.LogConfigValue(NcpSettingsNames.ClientTimeout, this._configuration.ClientTimeout.TotalSeconds);
                this.LogConfigValue(NcpSettingsNames.BackendTimeout, this._configuration.BackendTimeout.TotalSeconds);
                this.LogConfigValue(NcpSettingsNames.ConnectDelay, this._configuration.ConnectDelay.TotalSeconds);
                this.LogConfigValue(NcpSettingsNames.TelemetryRetryCount, this._configuration.MaxTelemetryRetryCount);
                this.LogConfigValue(NcpSettingsNames.ShowNcpAlertInline, this._configuration.GetConfig(OxygenConfigNames.ShowNcpAlertInline, false));
                this.LogConfigValue(NcpSettingsNames.MaxStorageSizeMB, this._configuration.GetConfig(OxygenConfigNames.MaxStorageSizeMB, (long)OxygenConfigDefaults.MaxStorageSizeMB));
                this.LogConfigValue(NcpSettingsNames.TelemtryServers, string.Join(", ", this._configuration.TelemetryServers));
                this.LogConfigValue(NcpSettingsNames.CaptureProductEventUri, this._configuration.GetConfig(OxygenConfigNames.CaptureProductEventUri, OxygenConfigDefaults.CpeServer));
            }
            catch(Exception e) 
            {
                _logger.Error(e, "Failed to load NCP configuration");
            }
        }

        /// <summary>
        /// One helper keeps the message template identical for every setting, so all summary lines
        /// carry the same Setting and Value properties.
        /// </summary>
        private void LogConfigValue<T>(string name, T value) {
            this._logger.Debug("NCP Setting {Setting} = {Value}", name, value);
        }

        /// <summary>
        /// Splits on commas and trims each entry, so "a, b" gives two Uris. Parsing is all or
        /// nothing: one bad entry, including an empty one from "a,,b", throws inside ToArray and
        /// the method returns an empty array instead of the entries that did parse.
        /// </summary>
        private IReadOnlyList<Uri> ParseTelemetryServers(string servers) 
        {
            try 
            {
                // Null, empty and whitespace-only input return an empty array without logging.
                if (!string.IsNullOrWhiteSpace(servers))
                {
                    this._logger.Debug("Parsing {Servers}", servers);
                    return servers.Split(',').Select(s => new Uri(s.Trim())).ToArray();
                }
            }
            catch(Exception e) 
            {
                this._logger.Error(e, "Failed to parse telemetry servers");
            }

            return Array.Empty<Uri>();
        }
    }
}
