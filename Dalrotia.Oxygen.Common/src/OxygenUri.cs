/*
 * Holds the default endpoint, timeout and storage values, names for extra settings, and the
 * configuration singleton. The constructor copies the defaults into settable properties. Settings
 * without a property live in a dictionary reached through GetConfig and SetConfig. The logger is
 * created lazily unless one is assigned. GetSpocUrl combines SpocDomain and BackendTimeout into
 * the registration URL. Identity values such as AccessToken and ProductName start null until set.
 */
using DryIocAttributes;
using System;
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Common
{
    public static class OxygenConfigDefaults
    {
        public static readonly string SpocDomain = "https://spocpush.vendor.example";
        public static readonly string MtsDomain = "https://mts.vendor.example";
        public static readonly string NcpDomain = "https://ncp.vendor.example";
        public static readonly string StatsServer = "https://stats.vendor.example/n/p";
        public static readonly string CpeServer = "https://ncp.vendor.example/cpe/events";
        public static readonly string RegistryPath = @"Software\Dalrotia\Oxygen";
        /// <summary>
        /// Captured once, at type initialization, from the process working directory, so a later
        /// directory change does not move it.
        /// </summary>
        public static readonly string StoragePath = Environment.CurrentDirectory;
        public static readonly TimeSpan ClientTimeout = TimeSpan.FromMinutes(5.5);
        public static readonly TimeSpan BackendTimeout = TimeSpan.FromMinutes(5);
        public static readonly TimeSpan ConnectDelay = TimeSpan.FromSeconds(1);
        public static readonly int TelemetryRetries = 3;
        public static readonly int MaxStorageSizeMB = 50;
    }

    public static class OxygenConfigNames
    {
        /// <summary>
        /// Keys for GetConfig and SetConfig, each equal to its own field name.
        /// </summary>
        public static readonly string ShowNcpAlertInline = nameof(ShowNcpAlertInline);
        public static readonly string MaxStorageSizeMB = nameof(MaxStorageSizeMB);
        public static readonly string CaptureProductEventUri = nameof(CaptureProductEventUri);
    }
    
    /// <summary>
    /// Registered as a singleton that keeps an existing registration, so every consumer shares one
    /// instance.
    /// </summary>
    [ExportEx(typeof(IOxygenConfiguration), IfAlreadyExported.Keep), SingletonReuse]
    public class OxygenConfiguration : IOxygenConfiguration
    {
        public OxygenConfiguration()
        {
            SpocDomain = new Uri(OxygenConfigDefaults.SpocDomain);
            MtsDomain = new Uri(OxygenConfigDefaults.MtsDomain);
            NcpDomain = new Uri(OxygenConfigDefaults.NcpDomain);
            ClientTimeout = OxygenConfigDefaults.ClientTimeout;
            BackendTimeout = OxygenConfigDefaults.BackendTimeout;
            ConnectDelay = OxygenConfigDefaults.ConnectDelay;
            MaxTelemetryRetryCount = OxygenConfigDefaults.TelemetryRetries;
            StoragePath = OxygenConfigDefaults.StoragePath;
            RegistryPath = OxygenConfigDefaults.RegistryPath;
            TelemetryServers = new List<Uri> {new Uri(OxygenConfigDefaults.StatsServer)};
        }

        public Uri SpocDomain { get; set; }
        public Uri MtsDomain { get; set; }
        public Uri NcpDomain { get; set; }
        public IReadOnlyList<Uri> TelemetryServers { get; set; }
        public TimeSpan ClientTimeout { get; set; }
        public TimeSpan BackendTimeout { get; set; }
        public TimeSpan ConnectDelay { get; set; }
        public int MaxTelemetryRetryCount { get; set; }
        public string StoragePath { get; set; }
        public string RegistryPath { get; set; }
        public string AccessToken { get; set; }
        public string EndpointId { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string Version { get; set; }
        public string SKU { get; set; }
        public string PSN { get; set; }
        /// <summary>
        /// The getter creates and caches a logger when none was assigned. Assigning null makes the
        /// next read build a new one.
        /// </summary>
        public Serilog.ILogger Logger { get => GetOrCreateDefaultLogger(); set => _logger = value; }

        public Uri GetSpocUrl()
        {
            // Any path on SpocDomain is replaced. With the 5-minute BackendTimeout, the query
            // becomes t=300.
            var uriSpoc = new UriBuilder(SpocDomain.AbsoluteUri)
            {
                Path = "api/v2/register",
                Query = $"t={BackendTimeout.TotalSeconds}"
            };
            return uriSpoc.Uri;
        }

        private readonly Dictionary<string, object> _config = new Dictionary<string, object>();
        private Serilog.ILogger _logger;
        public T GetConfig<T>(string setting, T defaultValue = default(T))
        {
            // A stored value of another type throws InvalidCastException. The dictionary is not
            // synchronized.
            return _config.TryGetValue(setting, out var value) ? (T)value : defaultValue;
        }

        public void SetConfig<T>(string setting, T value)
        {
            // Overwrites any earlier value stored under the same key.
            _config[setting] = value;
        }

        private Serilog.ILogger GetOrCreateDefaultLogger()
        {
            if (_logger != null)
                return _logger;

            // No sinks are added, so events from this default logger are written nowhere.
            var loggerConfig =
                new Serilog.LoggerConfiguration()
                    .MinimumLevel.Verbose();
            _logger= loggerConfig.CreateLogger();

            return _logger;
        }
    }
}
