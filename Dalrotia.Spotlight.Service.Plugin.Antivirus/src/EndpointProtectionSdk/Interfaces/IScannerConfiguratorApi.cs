/*
 * Manages scanner exclusions as two parallel sets, paths and processes. Each set has a getter, a
 * single add and remove, and a bulk add that takes a list.
 */
using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    public interface IScannerConfiguratorApi
    {
        Result<List<string>, EpSdkError> GetExcludedPaths();
        Result<bool, EpSdkError> AddExcludedPath(string path);
        Result<bool, EpSdkError> RemoveExcludedPath(string path);
        Result<bool, EpSdkError> AddExcludedPaths(List<string> paths);
        Result<List<string>, EpSdkError> GetExcludedProcesses();
        Result<bool, EpSdkError> AddExcludedProcess(string process);
        Result<bool, EpSdkError> RemoveExcludedProcess(string process);
        Result<bool, EpSdkError> AddExcludedProcesses(List<string> processes);
    }
}
