/*
 * Answers country-code queries from clients over the host communication layer, reading the current
 * value of the injected country info feed. The response is always Ok; when the feed has no country
 * info, the code comes back as an empty string instead of an error.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo.Ipc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.CountryInfo
{
    [ExportEx(typeof(ICountryInfoServiceHost))]
    public sealed class CountryInfoServiceHost :
        HostBaseService,
        ICountryInfoServiceHost
    {
        #region constructors

        public CountryInfoServiceHost(
            IHostCommunicationService hostCommunicationService,
            ICountryInfoProvider countryInfoProvider)
            : base(hostCommunicationService)
        {
            _countryInfoProvider = countryInfoProvider;
        }

        #endregion // constructors

        #region HostBaseService

        /// <summary>
        /// Tells the base host service which client contract this host pairs with.
        /// </summary>
        protected override Type ClientServiceType => typeof(ICountryInfoServiceClient);

        #endregion // HostBaseService

        #region ICountryInfoService

        public GetCountryInfoResponse GetCountryInfo()
        {
            // The feed value is optional: a present value gives the region's two-letter ISO name
            // (for example "DE"), and an absent one gives the empty string.
            var countryCode = _countryInfoProvider.CurrentCountryInfoFeed.Value.Match(
                ci => ci.Region.TwoLetterISORegionName,
                () => string.Empty);
            return new GetCountryInfoResponse
            {
                Response = EResponse.Ok,
                CountryCode = countryCode
            };
        }

        #endregion // ICountryInfoService

        #region fields

        private readonly ICountryInfoProvider _countryInfoProvider;

        #endregion // fields
    }
}
