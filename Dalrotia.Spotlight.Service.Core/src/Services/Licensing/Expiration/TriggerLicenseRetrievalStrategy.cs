/*
 * Fallback license source that returns the license recorded in the most recent stored trigger
 * evaluation, read through the read-only storage view. It gives none when no evaluation has been
 * stored yet.
 */
using Dalrotia.Functional;
using DryIocAttributes;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ITriggerLicenseRetrievalStrategy))]
    public class TriggerLicenseRetrievalStrategy : ITriggerLicenseRetrievalStrategy
    {
        #region constructors

        public TriggerLicenseRetrievalStrategy(IReadonlyTriggerEvaluationStorage evaluationStorage)
        {
            _evaluationStorage = evaluationStorage;
        }

        #endregion

        #region IPaidLicenseRetrievalStrategy

        public Maybe<LicenseInformation> GetLast()
        {
            var lastEvaluation = _evaluationStorage.GetLast();
            // The timestamp and trigger of the last entry are discarded; only its license is
            // passed on.
            return lastEvaluation.Select(previousLicense => previousLicense.License);
        }

        #endregion

        #region fields

        private readonly IReadonlyTriggerEvaluationStorage _evaluationStorage;

        #endregion
    }
}
