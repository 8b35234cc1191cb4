/*
 * Supplies the account and rig ids and reads or replaces the wallet address.
 */
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces
{
    public interface ICryptoIdsProvider
    {
        SelsarexAccountId GetAccountId();
        RigId GetRigId();
        WalletAddress GetWalletId();
        void SetWalletId(WalletAddress walletId);
    }
}
