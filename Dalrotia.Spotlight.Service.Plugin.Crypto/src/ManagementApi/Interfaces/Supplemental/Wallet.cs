/*
 * Enumerations for transaction direction and withdrawal outcome. The EnumMember attributes give
 * the TransactionType members the serialized names IN and OUT.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public enum TransactionType
    {
        [EnumMember(Value = "IN")]
        Deposit,

        [EnumMember(Value = "OUT")]
        Withdrawal
    }

    public enum WithdrawResult
    {
        Success,
        InvalidOrInsufficientFunds,
        UnkownWallet,
        Error
    }
}
