using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Uninstall
{
    public interface IUninstallInfo
    {
        bool Exists(UninstallKeyDetectionInfo detectionInfo);
        Maybe<string> GetAppVersion(UninstallKeyDetectionInfo detectionInfo);
        Maybe<string> GetInstallDirectory(UninstallKeyDetectionInfo detectionInfo);
    }
}
