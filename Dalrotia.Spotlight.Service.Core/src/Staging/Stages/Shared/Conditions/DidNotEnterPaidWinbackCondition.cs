/*
 * Holds only while every stored trigger evaluation entry carries a trial license; IsMet simply
 * forwards to HadOnlyTrialLicenses.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions
{
    [Export(typeof(IDidNotEnterPaidWinbackCondition))]
    internal class DidNotEnterPaidWinbackCondition : IDidNotEnterPaidWinbackCondition
    {
        private readonly IReadonlyTriggerEvaluationStorage _triggerEvaluationStorage;

        public DidNotEnterPaidWinbackCondition(IReadonlyTriggerEvaluationStorage triggerEvaluationStorage)
        {
            _triggerEvaluationStorage = triggerEvaluationStorage;
        }

        public bool IsMet()
        {
            return HadOnlyTrialLicenses();
        }

        private bool HadOnlyTrialLicenses()
        {
            // All returns true on an empty sequence, so the condition is met when nothing is
            // stored, and a single non-trial entry makes it false.
            return _triggerEvaluationStorage.GetAll().All(entry => entry.License.IsTrial());
        }
    }
}
