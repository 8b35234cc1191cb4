/*
 * Decides whether a trigger should fire for a license by requiring every injected condition to be
 * met. It then stores a timestamped evaluation entry. Later runs read that history through the
 * newness condition and the fallback license strategy.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ITriggerEvaluator))]
    public class TriggerEvaluator : ITriggerEvaluator
    {
        #region constructors

        public TriggerEvaluator(
            IEnumerable<ITriggerCondition> conditions,
            ITriggerEvaluationStorage evaluationStorage,
            IClock clock)
        {
            _conditions = conditions;
            _evaluationStorage = evaluationStorage;
            _clock = clock;
        }

        #endregion

        #region ITriggerEvaluator

        public bool Evaluate(
            Trigger trigger,
            LicenseInformation license)
        {
            // All stops at the first unmet condition, so later conditions are skipped, and an
            // empty condition set yields true. The conditions run in the order the container
            // supplies them.
            var result = _conditions.All(c => c.IsMet(trigger, license));
            // Stored after the conditions run, so the newness condition sees only earlier
            // evaluations. The entry is stored whether the result is true or false.
            _evaluationStorage.Add(new TriggerEvaluationEntry(_clock.UtcNow, trigger, license));
            return result;
        }

        #endregion

        #region fields

        private readonly IEnumerable<ITriggerCondition> _conditions;
        private readonly ITriggerEvaluationStorage _evaluationStorage;
        private readonly IClock _clock;

        #endregion
    }
}
