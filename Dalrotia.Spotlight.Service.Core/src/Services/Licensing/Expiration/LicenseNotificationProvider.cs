/*
 * Scheduler job and notification source that checks, on each run, whether the license to evaluate
 * should produce an expiration trigger. The evaluation provider supplies the license. The factory
 * turns the license's remaining lifetime into at most one candidate trigger. The evaluator keeps
 * the candidate only if every condition passes, and it records an evaluation entry along the way.
 * A surviving trigger raises a notification when either NCP feature is off, and is always written
 * to the trigger history so the renewal side can map it back to its license.
 */
using System;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Ncp;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ISchedulerExecutor))]
    [ExportEx(typeof(INotificationProvider))]
    public class LicenseNotificationProvider : BaseNotificationProvider, ISchedulerExecutor
    {
        #region Constructors

        public LicenseNotificationProvider(
            ILicenseEvaluationProvider<ITriggerLicenseRetrievalStrategy> licenseProvider,
            ITriggerFactory triggerFactory,
            ITriggerEvaluator triggerEvaluator,
            ITriggerHistory triggerHistory,
            INcpFeature ncpFeature,
            INcpLicenseRenewalFeature ncpLicenseRenewalFeature)
        {
            _licenseProvider = licenseProvider;
            _triggerFactory = triggerFactory;
            _triggerEvaluator = triggerEvaluator;
            _triggerHistory = triggerHistory;
            _ncpFeature = ncpFeature;
            _ncpLicenseRenewalFeature = ncpLicenseRenewalFeature;
        }

        #endregion

        #region ISchedulerJob

        /// <summary>
        /// Id the scheduler uses for this executor, looked up under the
        /// VerifyLicenseExpirationTrigger entry.
        /// </summary>
        public Guid ExecutorId => Definitions.Executors[TaskExecutor.VerifyLicenseExpirationTrigger];

        /// <summary>
        /// Accepts any mode and arguments.
        /// </summary>
        public bool CanExecute(
            ExecuteMode mode,
            string arguments)
        {
            return true;
        }

        /// <summary>
        /// Reports success even when there is no license or no trigger; the mode and arguments are
        /// not used.
        /// </summary>
        public bool Execute(
            ExecuteMode mode,
            string arguments)
        {
            _licenseProvider
                .GetLicenseToEvaluate()
                .Match(
                    Evaluate,
                    () =>
                    {
                        _logger.Information(
                            "There is no license to evaluate.");
                    });

            return true;
        }

        /// <summary>
        /// Every job is treated as valid, whatever its mode or arguments.
        /// </summary>
        public bool IsValidJob(
            ExecuteMode mode,
            string arguments)
        {
            return true;
        }

        #endregion

        #region methods

        private void Evaluate(
            Acp.Resources.ConnectClient.LicenseInformation licenseToEvaluate)
        {
            // App may be null, in which case the log shows a null id.
            _logger.Information(
                "Evaluating license for app/bundle {Id}.",
                licenseToEvaluate.App?.Id);

            // The candidate is none when the remaining lifetime falls outside every expiration
            // group in the factory.
            var triggerCandidate = _triggerFactory.Create(licenseToEvaluate);

            // The evaluator runs only when a candidate exists. Each time it runs, it stores an
            // evaluation entry, even for a candidate it rejects, and that entry feeds the newness
            // condition and the fallback license on later runs.
            triggerCandidate = triggerCandidate.Where(
                trigger => _triggerEvaluator.Evaluate(
                    trigger,
                    licenseToEvaluate));

            triggerCandidate.Match(
                trigger =>
                {
                    CreateTrigger(
                        trigger,
                        licenseToEvaluate);
                },
                () =>
                {
                    _logger.Information(
                        "No trigger exists for app/bundle {Id}.",
                        licenseToEvaluate.App?.Id);
                });
        }

        private void CreateTrigger(
            Trigger trigger,
            Acp.Resources.ConnectClient.LicenseInformation license)
        {
            // The notification event fires only when at least one of the two NCP features is
            // disabled. When both are enabled, no event is raised, but the history is still
            // updated below.
            if (!_ncpFeature.IsEnabled() || !_ncpLicenseRenewalFeature.IsEnabled())
            {
                _logger.Information(
                    "Creating trigger {Name} for app/bundle {Id}.",
                    trigger.Name,
                    license.App?.Id);

                RaiseTriggerCreated(
                    trigger);
            }

            // Recorded in both branches, so a trigger can be mapped back to this license whether
            // or not a notification was raised.
            _triggerHistory.Add(
                trigger,
                license);
        }

        #endregion

        #region fields

        private readonly ILicenseEvaluationProvider<ITriggerLicenseRetrievalStrategy> _licenseProvider;
        private readonly ITriggerFactory _triggerFactory;
        private readonly ITriggerEvaluator _triggerEvaluator;
        private readonly ITriggerHistory _triggerHistory;
        /// <summary>
        /// Logger created per class instead of injected, so it is independent of the constructor
        /// arguments.
        /// </summary>
        private readonly ILogger _logger = LoggerFactory.GetLogger<LicenseNotificationProvider>();
        private readonly INcpFeature _ncpFeature;
        private readonly INcpLicenseRenewalFeature _ncpLicenseRenewalFeature;

        #endregion
    }
}
