/*
 * Declares settings for network protection: SSL interception on or off, allowed and denied domain
 * lists, allowed application paths, and the pages shown when content is blocked.
 * ConfigurationChanged carries no data, so a listener reads the new state back through the
 * getters.
 */
using System.Collections.Generic;

using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    public interface INetProtectionConfiguratorApi
    {
        event System.EventHandler ConfigurationChanged;
        Result<bool, EpSdkError> GetSslInterception();
        Result<bool, EpSdkError> SetSslInterception(bool enabled);
        Result<List<string>, EpSdkError> GetAllowedDomains();
        Result<bool, EpSdkError> AddAllowedDomain(string domain);
        Result<bool, EpSdkError> RemoveAllowedDomain(string domain);
        Result<bool, EpSdkError> ModifyAllowedDomain(string domain);

        Result<List<string>, EpSdkError> GetDeniedDomains();
        Result<bool, EpSdkError> AddDeniedDomain(string domain);
        Result<bool, EpSdkError> RemoveDeniedDomain(string domain);
        Result<bool, EpSdkError> ModifyDeniedDomain(string domain);

        /// <summary>
        /// Removes entries from both domain lists in one call: the first argument names allowed
        /// domains, the second denied domains.
        /// </summary>
        Result<bool, EpSdkError> RemoveAllDomains(List<string> allowedDomains, List<string> deniedDomains);

        Result<List<string>, EpSdkError> GetAllowedApps();
        Result<bool, EpSdkError> AddAllowedApp(string path);
        Result<bool, EpSdkError> RemoveAllowedApp(string path);

        Result<bool, EpSdkError> ConfigureBlockingPages(string aucPage, string blacklistPage, string downloadPage);
    }
}
