using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    /// <summary>
    /// Records with each trigger that becomes ready the licence evaluated for triggers at that
    /// moment, so that the renewal of a message acted on later pays for that licence.
    /// </summary>
    [ExportEx(typeof(ITriggerContributor))]
    public class TriggerContributor : ITriggerContributor
    {
        private readonly ILicenseEvaluationProvider<ITriggerLicenseRetrievalStrategy> _licenseProvider;
        private readonly ITriggerHistory _history;

        public TriggerContributor(
            ILicenseEvaluationProvider<ITriggerLicenseRetrievalStrategy> licenseProvider,
            ITriggerHistory history)
        {
            _licenseProvider = licenseProvider;
            _history = history;
        }

        public void Contribute(Trigger trigger)
        {
            Guard.NotNull(trigger, nameof(trigger));

            _licenseProvider.GetLicenseToEvaluate().MatchSome(license => _history.Add(trigger, license));
        }
    }
}
