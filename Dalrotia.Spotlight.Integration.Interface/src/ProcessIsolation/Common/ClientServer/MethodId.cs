namespace Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer
{
    /// <summary>
    /// The SDK methods the product calls.
    /// </summary>
    public enum MethodId
    {
        DetectProducts,
        GetComponents,
        GetOsInfo,
        GetRunningState,
        GetUninstallString,
        GetVersion,
        GetProductInfo,
        GetAgentState,
        GetInstalledPatches,
        GetMissingPatches,
        InstallMissingPatches,
        GetProductPatchLevel,
        GetProductVulnerability,
        GetRemediations,
        GetLatestInstaller,
        InstallFromFiles,
        LoadPatchDatabase
    }
}
