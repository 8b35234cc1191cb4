/*
 * Declares GetInfo, which returns an optional AppInfo; the uninstall-based providers give none
 * when no version is found.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.AppInstances
{
    public interface IAppInfoProvider
    {
        Maybe<AppInfo> GetInfo();
    }
}
