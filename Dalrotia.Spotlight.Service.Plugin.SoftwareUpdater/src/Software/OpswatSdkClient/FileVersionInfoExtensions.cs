/*
 * Copies product name, product version and file version into an SdkVersion; a null info gives null
 * instead of throwing.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Response;

    internal static class FileVersionInfoExtensions
    {
        public static SdkVersion ToSdkVersion(this IFileVersionInfo info)
        {
            return info == null
                ? null
                : new SdkVersion
                {
                    ProductName = info.ProductName,
                    ProductVersion = info.ProductVersion,
                    FileVersion = info.FileVersion
                };
        }
    }
}
