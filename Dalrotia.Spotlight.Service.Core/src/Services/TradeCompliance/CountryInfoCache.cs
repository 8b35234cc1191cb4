/*
 * Persists the last known country info in secure persistent data under one fixed table and entry.
 * Only the embargo flag and the two-letter ISO region code are stored. Get reads that record back
 * and rebuilds a CountryInfo from it, and gives no value when the stored code cannot be turned
 * into a RegionInfo.
 */
using System.Globalization;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Service.Database.PersistentData;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(ICountryInfoCache))]
    internal sealed class CountryInfoCache : ICountryInfoCache
    {
        private const string TradeComplianceTable = "TradeCompliance";

        private const string CountryInfoEntry = "CountryInfo";


        private readonly ISecurePersistentData _secureStorage;

        public CountryInfoCache(ISecurePersistentData secureStorage)
        {
            _secureStorage = secureStorage;
        }


        public Maybe<ICountryInfo> Get()
        {
            // Null is passed as the default the store returns when the entry is missing.
            return _secureStorage
                .Read<CountryInfoDto>(TradeComplianceTable, CountryInfoEntry, null)
                .AsMaybe()
                .Select(CreateCountryInfo);
        }


        public void Update(ICountryInfo info)
        {
            // Only the two-letter code is kept. For example, a region for Germany is saved as "DE"
            // and later rebuilt with new RegionInfo("DE"), so every other region detail comes back
            // from the system's culture data.
            var dto = new CountryInfoDto
            {
                IsUnderEmbargo = info.IsUnderEmbargo,
                RegionName = info.Region.TwoLetterISORegionName
            };

            _secureStorage.Write(TradeComplianceTable, CountryInfoEntry, dto);
        }


        private static Maybe<ICountryInfo> CreateCountryInfo(CountryInfoDto dto)
        {
            // RegionInfo throws for a null or unrecognized name, and CountryInfo throws for a null
            // region. Any such exception becomes None instead of reaching the caller.
            try
            {
                return new CountryInfo(dto.IsUnderEmbargo, new RegionInfo(dto.RegionName));
            }
            catch
            {
                return Maybe<ICountryInfo>.None;
            }
        }


        /// <summary>
        /// This is the stored shape of the entry: plain settable properties that the persistent
        /// store can write and read back.
        /// </summary>
        internal sealed class CountryInfoDto
        {
            public bool IsUnderEmbargo { get; set; }

            public string RegionName { get; set; }
        }
    }
}
