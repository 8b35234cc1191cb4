/*
 * Trigger condition that is met unless the most recently stored evaluation had both the same
 * trigger name and the same license id. As a result, one trigger for one license is not met twice
 * in a row.
 */
using System;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ITriggerCondition))]
    public class IsNewTriggerForLicenseCondition : ITriggerCondition
    {
        public IsNewTriggerForLicenseCondition(
            ITriggerEvaluationStorage storage)
        {
            _storage = storage;
        }

        #region ITriggerCondition

        public bool IsMet(
            Trigger trigger,
            LicenseInformation license)
        {
            // The evaluator stores the current evaluation only after all conditions have run, so
            // this returns the previous run's entry.
            var lastEvaluationResult = _storage.GetLast();

            // The name is compared case-insensitively and the license id exactly. For example, a
            // last entry "license_expiration/b3" with the same license id against a current
            // "LICENSE_EXPIRATION/B3" gives false.
            return lastEvaluationResult.Match(
                lastEvaluation => !lastEvaluation.Trigger.Name.Equals(
                                      trigger.Name,
                                      StringComparison.InvariantCultureIgnoreCase) ||
                                  !lastEvaluation.License.LicenseId.Equals(license.LicenseId),
                () =>
                {
                    // With no earlier evaluation stored, any trigger counts as new.
                    return true;
                });
        }

        #endregion

        #region fields

        private readonly ITriggerEvaluationStorage _storage;

        #endregion
    }
}
