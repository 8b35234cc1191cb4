/*
 * Contract reporting whether the crypto feature is supported, available and registered for the
 * user, with a user on/off switch, a cache reset and emulation modes.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto
{
    public interface ICryptoAvailability
    {
        Task<bool> IsSupportedAndRegisteredAsync();
        bool IsFeatureAvailable { get; }
        bool IsUserRegistered { get; }
        bool IsUnregisteredUsersFlowEnabled { get; }
        bool TurnedOnByUser { get; set; }
        Task<bool> IsSupportedAsync();
        void ResetCache();
        EmulationModes GetEmulationModes();
    }
}
