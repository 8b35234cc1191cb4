/*
 * Selects the production or integration environment and exposes its domain string.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces
{
    public enum CryptoEnvironment
    {
        Prod,
        Int
    }

    public interface ICryptoEnvironmentProvider
    {
        CryptoEnvironment Environment { get; }
        string Domain { get; }
    }
}
