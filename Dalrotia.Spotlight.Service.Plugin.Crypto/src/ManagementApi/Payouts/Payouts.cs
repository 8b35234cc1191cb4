/*
 * Fetches the payout configuration from the backend. The optional currency becomes a query
 * parameter on the payouts URL, the GET body is parsed with Json.NET, and a null parse result is
 * reported as Maybe.None.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using DryIocAttributes;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Payouts
{

    [ExportEx(typeof(IPayouts), IfAlreadyExported.Throw)]
    internal class Payouts : IPayouts
    {
        private readonly Internal.IHttpClient _httpClient;
        private readonly IPayoutsUrl _url;

        public Payouts(Internal.IHttpClient httpClient, IPayoutsUrl url)
        {
            _httpClient = httpClient;
            _url = url;
        }

        /// <summary>
        /// Exceptions from the HTTP call or from parsing are not caught here and reach the caller.
        /// </summary>
        public async Task<Maybe<PayoutConfig>> GetPayoutConfigAsync(string currency = null)
        {
            var args = new Dictionary<string, string>
            {
                {"currency", currency}
            };

            var response = await _httpClient.GetAsync(HttpClientWrapper.AddUrlParams(_url.Path, args));
            PayoutConfig config = JsonConvert.DeserializeObject<PayoutConfig>(response);

            // A non-null config converts implicitly to a Maybe holding it, so None comes only from
            // a null parse result.
            return config != null ? config : Maybe<PayoutConfig>.None;
        }
    }

}
