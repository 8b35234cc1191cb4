/*
 * An amount paired with the currency it is in.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct CurrencyAmount
    {
        public string Currency { get; set; }
        public double Amount { get; set; }
    }
}
