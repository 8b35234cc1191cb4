/*
 * Converts the HTTP response of a country info request into an optional country record. The
 * country comes from the X-Dalrotia-Country-Code response header. The embargo flag comes from the
 * status code together with the first error code in the JSON body. When the method returns, the
 * result is wrapped as Success even for error status codes, and unreadable parts become an empty
 * Maybe rather than a RestError.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.CountryInfo
{
    [ExportEx(typeof(ICountryInfoRestResponseConverter))]
    internal sealed class CountryInfoRestResponseConverter : ICountryInfoRestResponseConverter
    {
        /// <summary>
        /// HTTP 451 is the standard Unavailable For Legal Reasons status. Only responses with this
        /// status have their body inspected.
        /// </summary>
        private const HttpStatusCode EmbargoCountryStatusCode = (HttpStatusCode)451;
        private const string EmbargoCountryErrorCode = "929";
        
        private readonly ILogger _logger = LoggerFactory.GetLogger<CountryInfoRestResponseConverter>();
        private readonly Dalrotia.Common.Utils.Serialization.IJsonConverter _jsonConverter;
        
        public CountryInfoRestResponseConverter(Dalrotia.Common.Utils.Serialization.IJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }
        
        public async Task<Result<T, RestError>> ConvertAsync<T>(IHttpResponseMessage message)
        {
            // Only Maybe<ICountryInfo> is supported; the cast through object below depends on this
            // check.
            if (typeof(T) != typeof(Maybe<ICountryInfo>))
            {
                throw new NotSupportedException();
            }

            var region       = ExtractRegion(message.Headers);
            var isUnderEmbargo = await IsUnderEmbargo(message);

            return Result<T, RestError>.Success((T)(object)region.Select(r =>
            {
                return isUnderEmbargo.Select(e=> CreateCountryInfo(e, r));
            }));
        }

        private Maybe<RegionInfo> ExtractRegion(HttpHeaders headers)
        {
            // A missing header gives None. If the header repeats, only its first value is used.
            var countryName = headers.TryGetValues("X-Dalrotia-Country-Code", out var value)
                ? value.FirstOrNone()
                : Maybe<string>.None;

            return countryName.Select(CreateRegionInfo);
        }
        
        private Maybe<RegionInfo> CreateRegionInfo(string countryName)
        {
            try
            {
                // RegionInfo accepts a two-letter ISO code such as "DE" or a culture name. It
                // throws ArgumentException for anything else, which is logged here and turned into
                // None.
                return new RegionInfo(countryName);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Invalid country identifier {CountryName}", countryName);
                return Maybe<RegionInfo>.None;
            }
        }
        
        private async Task<Maybe<bool>> IsUnderEmbargo(IHttpResponseMessage message)
        {
            if (message.StatusCode != EmbargoCountryStatusCode)
            {
                // Any other status, including other error statuses, means not under embargo, and
                // the body is not read.
                return false;
            }

            try
            {
                var content = await message.GetContentAsStringAsync();

                var errorResponse = _jsonConverter.Deserialize<AcpErrorResponse>(content);
                // A missing or empty Errors list yields a null code and so false. A null
                // deserialization result throws inside the try and yields None. A matching first
                // code gives true, and any other code gives false.
                var errorCode     = errorResponse.Errors?.FirstOrDefault()?.Code;
                
                return errorCode == EmbargoCountryErrorCode;
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Exception while parsing content for embargo check");
                return Maybe<bool>.None;
            }
        }

        private static ICountryInfo CreateCountryInfo(bool isUnderEmbargo, RegionInfo region)
        {
            return new Core.Services.TradeCompliance.CountryInfo(isUnderEmbargo, region);
        }
    }
}
