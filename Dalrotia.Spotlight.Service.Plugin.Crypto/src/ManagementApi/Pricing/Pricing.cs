/*
 * Fetches exchange rates. The currency and the optional comparison currency become the "symbol"
 * and "cy" query parameters on the pricing URL. ResultDeserializer then turns the GET body into
 * rate rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Pricing
{
    [ExportEx(typeof(IPricing), IfAlreadyExported.Throw)]
    public class Pricing : IPricing
    {
        private readonly IPricingUrl _url;
        private readonly Internal.IHttpClient _http;

        public Pricing(Internal.IHttpClient http, IPricingUrl url)
        {
            _http = http;
            _url = url;
        }

        public async Task<IEnumerable<ExchangeRate>> GetExchangeRatesAsync(string currency, string compareToCurrency = null)
        {
            var args = new Dictionary<string, string>
            {
                {"symbol", currency},
                {"cy", compareToCurrency}
            };

            // Nothing is caught here, so HTTP or parse failures reach the caller.
            return ResultDeserializer.DeserializeExchangeRate(await _http.GetAsync(HttpClientWrapper.AddUrlParams(_url.Path, args)));
        }
    }
}
