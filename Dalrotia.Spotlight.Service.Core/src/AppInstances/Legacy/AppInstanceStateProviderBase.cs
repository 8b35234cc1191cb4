/*
 * Turns two subclass-supplied probes into an AppInstanceState: the named service's existence and a
 * matching uninstall entry. GetState queries the service first. The uninstall check runs only when
 * the service result is not Active.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Uninstall;

namespace Dalrotia.Spotlight.Service.Core.AppInstances.Legacy
{
    internal abstract class AppInstanceStateProviderBase : IAppInstanceStateProvider
    {
        private readonly IServicesBackend _servicesBackend;
        private readonly IUninstallInfo _uninstallInfo;

        protected AppInstanceStateProviderBase(
            IServicesBackend servicesBackend,
            IUninstallInfo uninstallInfo)
        {
            _servicesBackend = servicesBackend;
            _uninstallInfo = uninstallInfo;
        }

        public abstract string Name { get; }

        protected abstract string ServiceName { get; }

        protected abstract UninstallKeyDetectionInfo DetectionInfo { get; }

        public AppInstanceState GetState()
        {
            var state = _servicesBackend
                .Exists(ServiceName)
                .Match(
                    exists => exists ? AppInstanceState.Active : AppInstanceState.Deactivated,
                    () => AppInstanceState.Unknown);

            // Worked cases: a present service gives Active without consulting the uninstall info.
            // An absent service with an entry gives Deactivated. An empty service answer with an
            // entry stays Unknown. Either non-active answer without an entry gives NotInstalled.
            if (state != AppInstanceState.Active && !_uninstallInfo.Exists(DetectionInfo))
            {
                return AppInstanceState.NotInstalled;
            }

            return state;
        }
    }
}
