/*
 * Per-currency payout settings: payout frequency in seconds, minimum payout and hash value.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct CurrencyConfigEntry
    {
        public int PayoutFrequencySec { get; set; }
        public double MinPayout { get; set; }
        public double HashValue { get; set; }
    }
}
