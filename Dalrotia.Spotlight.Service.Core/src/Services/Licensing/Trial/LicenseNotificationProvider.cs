/*
 * A scheduled job that raises a "trial_marketing_message" trigger at most once per license id.
 * When the feature flag is on, each run takes the license from the trigger license provider. That
 * provider supplies one only for trials past their minimum age. The job skips the license if any
 * stored trigger already names the same license id. Otherwise it raises the trigger and records it
 * in trigger storage, so later runs do not repeat it.
 */
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Trial
{
    [ExportEx(typeof(INotificationProvider))]
    [ExportEx(typeof(ISchedulerExecutor))]
    public class LicenseNotificationProvider : BaseNotificationProvider, ISchedulerExecutor
    {
        private readonly ITriggerLicenseProvider _licenseProvider;
        private readonly ITriggerStorage _triggerStorage;
        private readonly IClock _clock;
        private readonly IProductFeatureSet _featureSet;

        public LicenseNotificationProvider(
            ITriggerLicenseProvider licenseProvider,
            ITriggerStorage triggerStorage,
            IClock clock,
            IProductFeatureSet featureSet)
        {
            _licenseProvider = licenseProvider;
            _triggerStorage = triggerStorage;
            _clock = clock;
            _featureSet = featureSet;
        }

        /// <summary>
        /// The scheduler identifies this executor by the GUID that the Definitions table maps to
        /// the trial-license verification task.
        /// </summary>
        public System.Guid ExecutorId => Definitions.Executors[TaskExecutor.VerifyTrialLicenseTrigger];

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            // The job runs only when the product feature set contains this flag.
            return _featureSet.Contains("TrialLicenseNotificationEnabled") == true;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            _licenseProvider.GetLicense()
                .Where(l => _triggerStorage.GetAll().All(entry => entry.License.LicenseId != l.LicenseId))
                .MatchSome(l =>
                {
                    var trigger = Trigger.Create("trial_marketing_message", new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"auto_renewal", l.IsSubscriptionEnabled.ToString()}
                    });
                    // The trigger is raised before it is stored, so storage records only triggers
                    // whose raise call returned.
                    RaiseTriggerCreated(trigger);
                    _triggerStorage.Add(new TriggerStorageEntry(_clock.UtcNow, trigger, l));
                });

            // The result is true whether or not a trigger was raised.
            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            // Any mode and arguments are accepted as a valid job.
            return true;
        }
    }
}
