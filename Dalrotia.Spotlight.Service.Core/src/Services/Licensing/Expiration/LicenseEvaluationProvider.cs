/*
 * Picks the license the expiration logic should evaluate. It returns the current main license when
 * that license is not Free. Otherwise it falls back to the last license reported by the retrieval
 * strategy given as the generic parameter. Each consumer picks its fallback source through the
 * container's generic export.
 */
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ILicenseEvaluationProvider<>))]
    public class LicenseEvaluationProvider<TPaidLicenseRetrievalStrategy> : ILicenseEvaluationProvider<TPaidLicenseRetrievalStrategy>
        where TPaidLicenseRetrievalStrategy : IPaidLicenseRetrievalStrategy
    {
        #region Constructors

        public LicenseEvaluationProvider(
            ILicenseProvider currentLicenseProvider,
            TPaidLicenseRetrievalStrategy paidLicenseProvider)
        {
            _currentLicenseProvider = currentLicenseProvider;
            _paidLicenseProvider = paidLicenseProvider;
        }

        #endregion

        #region ILicenseEvaluationProvider

        public Maybe<LicenseInformation> GetLicenseToEvaluate()
        {
            var currentLicense = _currentLicenseProvider.GetMainLicense();

            // Only a Free main license reaches the fallback, and the fallback may itself be none.
            if (currentLicense.Type != LicenseType.Free)
            {
                // The license converts implicitly to a present Maybe because the method's return
                // type requires one.
                return currentLicense;
            }

            return _paidLicenseProvider.GetLast();
        }

        #endregion

        #region fields

        private readonly ILicenseProvider _currentLicenseProvider;
        private readonly TPaidLicenseRetrievalStrategy _paidLicenseProvider;

        #endregion
    }
}
