/*
 * Read-only connection and identity settings for the miner: schema, host address, port, machine
 * identifier and wallet identifier.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.Miner
{
    public interface IMinerConfiguration
    {
        string Schema { get; }
        string Address { get; }  // ip-address / domain name
        int Port { get; }
        string MachineId { get; }
        string WalletId { get; }
    }
}
