/*
 * Fixed provider names that the ignore conditions report as their ProviderName.
 */
namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    internal static class ProviderNames
    {
        public const string SoftwareUpdater = "Dalrotia SWU";

        public const string FileSignatureVerification = "Dalrotia File Signature Verification";
    }
}
