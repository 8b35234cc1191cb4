/*
 * Declares getters and setters for SDK-wide settings: log level, maximum log file size, product
 * type and threat categories. It also declares a license update from a file path. Setters and
 * UpdateLicense report success as a bool inside the Result.
 */
using System.Collections.Generic;

using Dalrotia.EndpointProtection;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    public interface IEpSdkConfiguratorApi
    {
        Result<LogLevel, EpSdkError> GetLogLevel();
        Result<bool, EpSdkError> SetLogLevel(LogLevel level);
        Result<ulong, EpSdkError> GetLogMaxFileSize();
        Result<bool, EpSdkError> SetLogMaxFileSize(ulong size);
        Result<string, EpSdkError> GetProductType();
        Result<bool, EpSdkError> SetProductType(string type);
        Result<bool, EpSdkError> UpdateLicense(string newLicensePath);
        Result<List<ThreatCategory>, EpSdkError> GetThreatCategories();
        Result<bool, EpSdkError> SetThreatCategories(List<ThreatCategory> threatCategories);
    }
}
