/*
 * Fetches exchange rates for a currency, optionally against one comparison currency.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces
{
    public interface IPricing
    {
        Task<IEnumerable<ExchangeRate>> GetExchangeRatesAsync(string currency, string compareToCurrency = null);
    }
}
