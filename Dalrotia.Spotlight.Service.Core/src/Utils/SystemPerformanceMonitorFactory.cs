/*
 * Builds a SystemPerformanceMonitor for the given periodic timer using the injected registry. If
 * the constructor throws, the error is logged and a NullSystemPerformanceMonitor is returned
 * instead, so callers get a monitor object in both cases.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Foundation;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    [ExportEx(typeof(IFactory<IPeriodicTimer, ISystemPerformanceMonitor>))]
    public class SystemPerformanceMonitorFactory : IFactory<IPeriodicTimer, ISystemPerformanceMonitor>
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SystemPerformanceMonitorFactory>(Component.SpotlightService);

        private readonly IRegistry _registry;

        public SystemPerformanceMonitorFactory(IRegistry registry)
        {
            _registry = registry;
        }

        public ISystemPerformanceMonitor Create(IPeriodicTimer monitoringTimer)
        {
            try
            {
                return new SystemPerformanceMonitor(monitoringTimer, _registry);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error creating performance monitor");
                // The fallback never receives the timer, so the timer is not started or disposed
                // by the returned monitor.
                return new NullSystemPerformanceMonitor();
            }
        }
    }
}
