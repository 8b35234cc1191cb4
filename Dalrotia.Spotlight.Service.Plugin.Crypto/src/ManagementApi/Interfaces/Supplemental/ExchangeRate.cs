/*
 * Rate from Currency to CurrencyToCompare, stored as a double.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct ExchangeRate
    {
        public string Currency { get; set; }
        public string CurrencyToCompare { get; set; }
        public double Rate { get; set; }
    }
}
