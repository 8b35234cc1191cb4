/*
 * Base class for providers that detect an app by its uninstall entry. GetInfo asks the uninstall
 * info for a version using the subclass's DetectionInfo. When a version is found, it is wrapped
 * with the subclass's Prototype. When none is found, the empty Maybe passes straight through.
 */
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.AppInstances
{
    public abstract class AppInfoProviderBase : IAppInfoProvider
    {
        private readonly IUninstallInfo _uninstallInfo;

        protected AppInfoProviderBase(IUninstallInfo uninstallInfo)
        {
            _uninstallInfo = uninstallInfo;
        }

        protected abstract string Prototype { get; }

        protected abstract UninstallKeyDetectionInfo DetectionInfo { get; }

        public virtual Maybe<AppInfo> GetInfo() =>
            _uninstallInfo
                .GetAppVersion(DetectionInfo)
                .Select(version => new AppInfo(Prototype, version));
    }
}
