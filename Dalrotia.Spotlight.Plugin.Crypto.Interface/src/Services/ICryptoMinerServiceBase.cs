/*
 * Contract for a miner service: callers query capability and state through DefaultResponse-wrapped
 * calls, and the service reports initialization, registration, state changes and status through
 * four events.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Crypto.Interface.Services
{
    public interface ICryptoMinerServiceBase
    {
        event EventHandler<DefaultArgs> ServiceInitialized;
        event EventHandler<DefaultArgs> RegisterCompleted;
        event EventHandler<CryptoMinerStateChangedArgs> StateChanged;
        event EventHandler<CryptoGetStatusResponseArgs> StatusResponse;

        DefaultResponse<bool> IsAvailable();
        DefaultResponse RegisterDevice();
        /// <summary>
        /// The same argument type covers both directions, so Mode is sent even when On is true.
        /// </summary>
        DefaultResponse TurnOnOff(CryptoMinerTurnOnOffArgs args);
        DefaultResponse<bool> IsSupported();
        DefaultResponse<bool> IsRegistered();
        DefaultResponse<bool> IsEnabled();
        DefaultResponse<bool> IsRemovingActivated();
        /// <summary>
        /// Returns a plain DefaultResponse, because the status fields exist only on
        /// CryptoGetStatusResponseArgs, the StatusResponse event's payload.
        /// </summary>
        DefaultResponse GetStatus(CryptoGetStatusArgs args);

        DefaultResponse<EmulationModes> GetEmulationModes();
    }
}
