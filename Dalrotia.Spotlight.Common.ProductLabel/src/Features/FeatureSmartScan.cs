/*
 * Kinds of problem a smart scan covers, as enum values that IFeatureSet.IsAvailable can take.
 */
namespace Dalrotia.Spotlight.Common.ProductLabel.Features
{
    public enum FeatureSmartScan
    {
        Malware,
        JunkFiles,
        RegistryIssues,
        StartupIssues,
        BrowserCookies,
        PrivacySettings,
        UnsecureWifi,
        OutdatedSoftware,
        BrowserCredentials
    }
}
