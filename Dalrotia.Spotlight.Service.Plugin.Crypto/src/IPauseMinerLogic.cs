/*
 * Contract for pausing the miner in a given TurnOffMode, with OnReenable announcing when it is
 * enabled again.
 */
using System;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto
{
    public interface IPauseMinerLogic
    {
        void Initialize();
        void Pause(TurnOffMode mode);
        event Action OnReenable;
    }
}
