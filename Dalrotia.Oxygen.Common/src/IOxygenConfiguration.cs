/*
 * Contract for the settings object that the HTTP handler, timeouts and user-agent code read. It
 * holds endpoint URIs, timeouts, storage and registry locations, and identity values. It also
 * offers a typed key/value store for extra settings, a logger, and a builder for the registration
 * URL.
 */
using System;
using System.Collections.Generic;
using Serilog;

namespace Dalrotia.Oxygen.Common
{
    public interface IOxygenConfiguration
    {
        Uri SpocDomain { get; set; }
        Uri MtsDomain { get; set; }
        Uri NcpDomain { get; set; }
        IReadOnlyList<Uri> TelemetryServers { get; set; }
        TimeSpan ClientTimeout { get; set; }
        TimeSpan BackendTimeout { get; set; }
        TimeSpan ConnectDelay { get; set; }
        int MaxTelemetryRetryCount { get; set; }
        string StoragePath { get; set; }
        string RegistryPath { get; set; }
        string AccessToken { get; set; }
        string EndpointId { get; set; }

        /// <summary>
        /// Vertical / LoB name
        /// </summary>
        string ProductName { get; set; }

        /// <summary>
        /// Vertical / LoB initial version
        /// </summary>
        string ProductVersion { get; set; }

        string Version { get; set; }

        string SKU { get; set; }

        string PSN { get; set; }

        /// <summary>
        /// Returns defaultValue when the setting has never been stored.
        /// </summary>
        T GetConfig<T>(string setting, T defaultValue = default(T));
        void SetConfig<T>(string setting, T value);
        ILogger Logger { get; set; }
        Uri GetSpocUrl();
    }
}
