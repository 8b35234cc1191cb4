/*
 * Supplies the scheduler's fixed timing values and a start delay read once from the Scheduler
 * settings section. The start delay is resolved in the constructor, so a later change to the
 * setting only applies to a newly created instance.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    [ExportEx(typeof(ISchedulerConfiguration))]
    internal class SchedulerConfiguration : ISchedulerConfiguration
    {
        /// <summary>
        /// Used both as the default passed to the settings read and as the fallback value.
        /// </summary>
        public const int DefaultStartDelaySeconds = 180; // Seconds

        private readonly ILogger _logger = LoggerFactory.GetLogger<SchedulerConfiguration>();
        
        public TimeSpan Interval { get; } = TimeSpan.FromMinutes(1);
        public TimeSpan Precision { get; } = TimeSpan.FromMinutes(10);
        public TimeSpan ExecuteTimeout { get; } = TimeSpan.FromSeconds(30);
        public TimeSpan ResumeDelay { get; } = TimeSpan.FromMinutes(5);
        public TimeSpan WatchDogInterval { get; } = TimeSpan.FromMinutes(30);

        public SchedulerConfiguration(IGlobalSettings settings)
        {
            StartDelay = GetStartDelay(settings);
        }

        public TimeSpan StartDelay { get; }

        /// <summary>
        /// A positive setting is used as seconds, for example 60 gives one minute. Zero, a negative
        /// value or a read that throws all end in the 180-second default; only a thrown error is
        /// logged.
        /// </summary>
        private TimeSpan GetStartDelay(IGlobalSettings settings)
        {
            try
            {
                var startDelay = settings.Read(SettingsSections.Scheduler, "StartDelay", DefaultStartDelaySeconds);
                if (startDelay > 0)
                {
                    return TimeSpan.FromSeconds(startDelay);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to retrieve StartDelay value.");
            }

            return TimeSpan.FromSeconds(DefaultStartDelaySeconds);
        }
    }
}
