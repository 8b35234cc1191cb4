/*
 * Immutable holder for a product's version, language and architecture strings; VersionInfoProvider
 * leaves any of them null when they cannot be determined.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    internal sealed class VersionInfo
    {
        public VersionInfo(string version, string language, string architecture)
        {
            Version = version;
            Language = language;
            Architecture = architecture;
        }
        
        public string Version { get; }
        public string Language { get; }
        public string Architecture { get; }
    }
}
