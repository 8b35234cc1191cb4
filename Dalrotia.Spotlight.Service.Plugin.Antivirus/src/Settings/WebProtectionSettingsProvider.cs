/*
 * Maps string-named web protection settings onto calls to the network protection SDK API, without
 * storing any values locally. GetSetting returns the HTTPS interception flag and the lists of
 * allowed domains, denied domains and allowed apps; names of write-only actions return default(T).
 * SetSetting sends add, remove, move and toggle operations to private wrappers, each of which
 * turns the SDK's Result into a bool. SDK errors are logged and become false or an empty list, so
 * a failed read looks like a disabled or empty setting. Unknown names throw ArgumentException, and
 * the bulk and reset operations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Settings
{
    [ExportEx("WebProtection", typeof(ISettingsProvider))]
    sealed class WebProtectionSettingsProvider : ISettingsProvider
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<WebProtectionSettingsProvider>(Component.Plugins);
        private readonly INetProtectionConfiguratorApi _netProtectionConfiguratorApi;
        
        /// <param name="netProtectionConfiguratorApi">For accessing SDK's network protection configurations.</param>
        public WebProtectionSettingsProvider(INetProtectionConfiguratorApi netProtectionConfiguratorApi)
        {
            _netProtectionConfiguratorApi = netProtectionConfiguratorApi;
        }

        /// <param name="name">Name of the setting as defined in Spotlight's product configuration.</param>
        public T GetSetting<T>(string name)
        {
            // Each readable case boxes its result and casts it to T, so T must match the
            // underlying type (bool for the HTTPS flag, List<string> for the lists), or
            // InvalidCastException is thrown.
            switch (name)
            {
                case "HttpsScanningEnabled":
                    return (T)(object)IsSslInterceptionActive();
                case "GetAllowedDomains":
                    return (T)(object)GetAllowedDomains();
                case "GetDeniedDomains":
                    return (T)(object)GetDeniedDomains();
                case "GetAllowedAppFullPaths":
                    return (T)(object)GetAllowedApps();
                // These action names are only meaningful for SetSetting; reading one returns
                // default(T), which is null for reference types and false for bool, instead of
                // throwing.
                case "AddAllowedDomain":
                case "RemoveAllDomains":
                case "AddAllowedAppFullPaths":
                case "RemoveAllowedDomain":
                case "ModifyAllowedDomain":
                case "AddDeniedDomain":
                case "RemoveDeniedDomain":
                case "ModifyDeniedDomain":
                case "RemoveAllowedAppFullPaths":
                    return default(T);
                default:
                    // Only names outside both groups throw, so a misspelled action name fails here
                    // rather than silently returning default.
                    throw new ArgumentException(nameof(name));
            }
        }

        /// <param name="name">Name of the setting as defined in Spotlight's product configuration.</param>
        /// <param name="value">The value of the setting to set.</param>
        public bool SetSetting<T>(string name, T value)
        {
            // Boxed once so that each case can cast to the type its operation needs; passing a
            // value of the wrong type throws InvalidCastException.
            object netSettingValue = value;
            switch (name)
            {
                case "AddAllowedDomain":
                    return AddAllowedDomain((string)netSettingValue);
                case "RemoveAllowedDomain":
                    return RemoveAllowedDomain((string)netSettingValue);
                case "AddDeniedDomain":
                    return AddDeniedDomain((string)netSettingValue);
                case "RemoveDeniedDomain":
                    return RemoveDeniedDomain((string)netSettingValue);
                case "AddAllowedAppFullPaths":
                    return AddAllowedApp((string)netSettingValue);
                case "RemoveAllowedAppFullPaths":
                    return RemoveAllowedApp((string)netSettingValue);
                case "RemoveAllDomains":
                    // Both lists are read first and then handed to the SDK; if either read fails,
                    // an empty list is passed for that side.
                    return RemoveAllDomains(GetAllowedDomains(), GetDeniedDomains());
                case "ModifyAllowedDomain":
                    // Precondition: the domain must be denied and not yet allowed. Example: "x"
                    // present only in the denied list is moved to allowed, while "x" in both lists
                    // or in neither throws. Each check makes a new SDK call, and a failed read
                    // yields an empty list, which makes the condition false.
                    if (!GetAllowedDomains().Contains((string)netSettingValue) && GetDeniedDomains().Contains((string)netSettingValue))
                    {
                        return ModifyAllowedDomain((string)netSettingValue);
                    }
                    throw new ArgumentException(nameof(value));
                case "ModifyDeniedDomain":
                    // Mirror rule: the domain must already be allowed and not denied before it can
                    // be moved to the denied list; otherwise ArgumentException is thrown.
                    if (GetAllowedDomains().Contains((string)netSettingValue) && !GetDeniedDomains().Contains((string)netSettingValue))
                    {
                        return ModifyDeniedDomain((string)netSettingValue);
                    }
                    throw new ArgumentException(nameof(value));
                case "HttpsScanningEnabled":
                    // Turns HTTPS interception on or off through the SDK; a value that is not a
                    // bool throws before the SDK is called.
                    return SetSslInterception((bool)netSettingValue);
                default:
                    throw new ArgumentException(nameof(name));
            }
        }

        /// <summary>
        /// Bulk reads, bulk writes and reset are not supported by this provider; these three
        /// methods always throw NotSupportedException.
        /// </summary>
        public bool SetSettingsCollection(IEnumerable<Setting> settings)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Setting> GetSettingsCollection()
        {
            throw new NotSupportedException();
        }

        public T Reset<T>(string name)
        {
            throw new NotSupportedException();
        }

        public event EventHandler<string[]> SettingsChanged;
        public string Key => "WebProtection";

        /// <summary>
        /// Errors are logged and reported as inactive, so a failed read and a disabled interception
        /// both return false.
        /// </summary>
        private bool IsSslInterceptionActive()
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.GetSslInterception();
            return result.Match
            (
                isActive => isActive,
                error =>
                {
                    error.Log(_logger, "Failed to get SslInterception setting.");
                    return false;
                }
            );
        }

        /// <summary>
        /// The bool payload of a successful result is ignored; any success returns true.
        /// </summary>
        private bool SetSslInterception(bool enabled)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.SetSslInterception(enabled);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to set SslInterception setting.");
                    return false;
                }
            );
        }

        /// <summary>
        /// On success the SDK's list is returned as given; on failure a new empty list is returned,
        /// so callers such as the Modify checks treat a failed read as having no domains.
        /// </summary>
        private List<string> GetAllowedDomains()
        {
            Result<List<string>, EpSdkError> result = _netProtectionConfiguratorApi.GetAllowedDomains();
            return result.Match
            (
                domains => domains,
                error =>
                {
                    error.Log(_logger, "Failed to get list of allowed domains.");
                    return new List<string>();
                }
            );
        }

        /// <summary>
        /// Same fallback as the allowed list: an error is logged and gives an empty list.
        /// </summary>
        private List<string> GetDeniedDomains()
        {
            Result<List<string>, EpSdkError> result = _netProtectionConfiguratorApi.GetDeniedDomains();
            return result.Match
            (
                domains => domains,
                error =>
                {
                    error.Log(_logger, "Failed to get list of denied domains.");
                    return new List<string>();
                }
            );
        }

        /// <summary>
        /// Returns the allowed application paths, or an empty list after logging an error.
        /// </summary>
        private List<string> GetAllowedApps()
        {
            Result<List<string>, EpSdkError> result = _netProtectionConfiguratorApi.GetAllowedApps();
            return result.Match
            (
                apps => apps,
                error =>
                {
                    error.Log(_logger, "Failed to get list of allowed apps.");
                    return new List<string>();
                }
            );
        }

        /// <summary>
        /// The add and remove wrappers below share one pattern: a success with any payload returns
        /// true, and an error is logged with a message for that operation and returns false.
        /// </summary>
        private bool AddAllowedDomain(string domain)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.AddAllowedDomain(domain);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to add domain to the list of allowed domains.");
                    return false;
                }
            );
        }

        private bool RemoveAllowedDomain(string domain)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.RemoveAllowedDomain(domain);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to remove domain from the list of allowed domains.");
                    return false;
                }
            );
        }

        private bool AddDeniedDomain(string domain)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.AddDeniedDomain(domain);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to add domain to the list of denied domains.");
                    return false;
                }
            );
        }

        private bool RemoveDeniedDomain(string domain)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.RemoveDeniedDomain(domain);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to remove domain from the list of denied domains.");
                    return false;
                }
            );
        }

        private bool AddAllowedApp(string path)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.AddAllowedApp(path);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to add app to the list of allowed apps.");
                    return false;
                }
            );
        }

        private bool RemoveAllowedApp(string path)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.RemoveAllowedApp(path);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to remove app from the list of allowed apps.");
                    return false;
                }
            );
        }

        /// <summary>
        /// Takes the lists to clear as arguments instead of fetching them, so the removal covers
        /// whatever SetSetting read just before the call.
        /// </summary>
        private bool RemoveAllDomains(List<string> allowedDomains, List<string> deniedDomains)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.RemoveAllDomains(allowedDomains, deniedDomains);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to remove domains from the lists of allowed/denied domains.");
                    return false;
                }
            );
        }

        /// <summary>
        /// Reached only after SetSetting has checked that the domain is denied and not allowed; its
        /// error message describes the operation as a change from denied to allowed.
        /// </summary>
        private bool ModifyAllowedDomain(string domain)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.ModifyAllowedDomain(domain);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to change domain from denied to allowed.");
                    return false;
                }
            );
        }

        /// <summary>
        /// Reached only after SetSetting has checked that the domain is allowed and not denied; on
        /// failure it logs and returns false instead of throwing.
        /// </summary>
        private bool ModifyDeniedDomain(string domain)
        {
            Result<bool, EpSdkError> result = _netProtectionConfiguratorApi.ModifyDeniedDomain(domain);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to change domain from allowed to denied.");
                    return false;
                }
            );
        }
    }
}
