/*
 * Builds the extra request parameters for a license renewal. It merges the general additional
 * parameters with a "license_id" taken from the payment license details. Transient reuse gives a
 * new instance per resolution, so each one carries the details it was resolved with.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    [ExportEx(typeof(IRenewalAdditionalParameterProvider))]
    [TransientReuse]
    internal class RenewalAdditionalParameterProvider : IRenewalAdditionalParameterProvider
    {
        #region Constructors

        public RenewalAdditionalParameterProvider(
            IAdditionalParametersProvider additionalParametersProvider,
            PaymentLicenseDetails licenseDetails)
        {
            // The guard returns its argument, so the check and the assignment happen in one step.
            _additionalParametersProvider = Guard.NotNull(
                additionalParametersProvider,
                nameof(additionalParametersProvider));
            Guard.NotNull(
                licenseDetails,
                nameof(licenseDetails));
            // Captured once here; later changes to the details object do not reach this map.
            _licenseParameters =
                new Dictionary<string, string>
                {
                    { "license_id", licenseDetails.LicenseId }
                };
        }

        #endregion

        #region IAdditionalParametersProvider

        public IReadOnlyDictionary<string, string> GetAdditionalParameters()
        {
            // A null base result counts as empty. On a key clash, the base value wins, because the
            // base pairs come first in Concat and First keeps the earliest. For example, base
            // {license_id:"A"} merged with {license_id:"B"} gives "A".
            return (_additionalParametersProvider.GetAdditionalParameters() ?? new Dictionary<string, string>())
                .Concat(_licenseParameters)
                .GroupBy(x => x.Key)
                .ToDictionary(
                    group => group.Key,
                    group => group.First().Value);
        }

        #endregion

        #region fields

        private readonly IAdditionalParametersProvider _additionalParametersProvider;
        private readonly Dictionary<string, string> _licenseParameters;

        #endregion
    }
}
