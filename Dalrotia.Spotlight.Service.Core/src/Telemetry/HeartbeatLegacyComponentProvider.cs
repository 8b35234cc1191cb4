/*
 * Reports the state of each legacy component to heartbeat telemetry, using the component name as
 * the key and the lower-cased state name as the value. Components that are not installed are left
 * out. A component whose state query throws is logged and reported as "unknown", so one failing
 * component does not stop the others.
 */
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.AppInstances.Legacy;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    internal class HeartbeatLegacyComponentProvider : IHeartbeatPropertiesProvider
    {
        private readonly IAppInstanceStateProvider[] _stateProviders;
        private readonly ILogger _logger = LoggerFactory.GetLogger<HeartbeatLegacyComponentProvider>(Component.Common);

        public HeartbeatLegacyComponentProvider(IAppInstanceStateProvider[] stateProviders)
        {
            _stateProviders = stateProviders;
        }

        /// <summary>
        /// The query is lazy. States are read, and failures logged, each time the result is
        /// enumerated. For example, a provider whose GetState returns Unknown produces the value
        /// "unknown".
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            return _stateProviders
                .Select(provider => (Name: provider.Name, State: TryGetState(provider)))
                .Where(tuple => tuple.State != AppInstanceState.NotInstalled)
                .Select(tuple => new KeyValuePair<string, object>(tuple.Name, tuple.State.ToString().ToLower()));
        }

        /// <summary>
        /// Turns any exception into Unknown so the Select above never throws. Because Unknown is
        /// not NotInstalled, the failing component is still reported.
        /// </summary>
        private AppInstanceState TryGetState(IAppInstanceStateProvider provider)
        {
            try
            {
                return provider.GetState();
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to get legacy component state for {Component}", provider.Name);
                return AppInstanceState.Unknown;
            }
        }
    }
}
