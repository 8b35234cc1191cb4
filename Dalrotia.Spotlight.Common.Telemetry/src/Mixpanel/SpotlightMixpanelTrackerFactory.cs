/*
 * Builds MixpanelEventTracker instances from the injected dependencies, each with a freshly
 * created configuration. CreateDefault keeps the configuration's default storage folder and is
 * also exported, so the container calls it to resolve IMixpanelEventTracker. CreateWithStorage
 * sets its own folder on its configuration before building. Every call returns a new disposable
 * tracker.
 */
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Common.Telemetry.Mixpanel
{
    public interface IMixpanelEventTrackerFactory
    {
        IMixpanelEventTracker CreateWithStorage(string storagePath);
    }

    [ExportEx(typeof(IMixpanelEventTrackerFactory))]
    internal class SpotlightMixpanelTrackerFactory : IMixpanelEventTrackerFactory
    {
        private readonly IPropertiesContributor<IStaticPropertiesProvider> _staticPropertiesContributor;
        private readonly IPropertiesContributor<IDynamicPropertiesProvider> _dynamicPropertiesContributor;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// A factory instead of a single instance, so each tracker gets its own configuration and
        /// the path set by CreateWithStorage cannot leak into trackers created by other calls.
        /// </summary>
        private readonly Func<IConfiguration> _configurationFactory;
        private readonly Dalrotia.Common.Mixpanel.IMixpanelEventTrackerFactory _mixpanelEventTrackerFactory;
        private readonly IConditionAwaiter _conditionAwaiter;

        public SpotlightMixpanelTrackerFactory(
            IPropertiesContributor<IStaticPropertiesProvider> staticPropertiesContributor,
            IPropertiesContributor<IDynamicPropertiesProvider> dynamicPropertiesContributor,
            ITaskRunner taskRunner,
            Func<IConfiguration> configurationFactory,
            Dalrotia.Common.Mixpanel.IMixpanelEventTrackerFactory mixpanelEventTrackerFactory,
            IConditionAwaiter conditionAwaiter)
        {
            _staticPropertiesContributor = staticPropertiesContributor;
            _dynamicPropertiesContributor = dynamicPropertiesContributor;
            _taskRunner = taskRunner;
            _configurationFactory = configurationFactory;
            _mixpanelEventTrackerFactory = mixpanelEventTrackerFactory;
            _conditionAwaiter = conditionAwaiter;
        }

        /// <summary>
        /// Exported method: the container invokes it to resolve IMixpanelEventTracker.
        /// </summary>
        [ExportEx(typeof(IMixpanelEventTracker))]
        public IMixpanelEventTracker CreateDefault()
        {
            return Create(_configurationFactory());
        }

        public IMixpanelEventTracker CreateWithStorage(string storagePath)
        {
            var configuration = _configurationFactory();
            // Changes the path only on the configuration created for this call, before the tracker
            // reads it in its constructor.
            configuration.StoragePath = storagePath;
            return Create(configuration);
        }

        /// <summary>
        /// Shared construction step. The tracker reads every configuration value once, at
        /// construction.
        /// </summary>
        private IMixpanelEventTracker Create(IConfiguration configuration)
        {
            return new MixpanelEventTracker(
                _staticPropertiesContributor,
                _dynamicPropertiesContributor,
                _taskRunner,
                configuration,
                _mixpanelEventTrackerFactory,
                _conditionAwaiter);
        }
    }
}
