/*
 * Three miner contracts. IMiner starts and stops the miner and reports its running flag, its Pid
 * and any unexpected exit. IMinerControl turns mining on and off and publishes CryptoMiningState
 * changes. IMinerHashRate only publishes hash-rate values.
 */
using System;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.Miner
{
    public interface IMiner
    {
        /// <summary>
        /// Start and Stop report success as a bool.
        /// </summary>
        bool Start();
        bool Stop();

        /* ---------------------------------------- */
        /* State */
        bool IsRunning { get; }
        int Pid { get; }

        /* ---------------------------------------- */
        /* Events */
        // Notifies there was an unexpected close :(.
        event Action OnExited;
    }

    /// <summary>
    /// A separate on/off layer whose state is a CryptoMiningState rather than a bool, announced
    /// through StateChanged.
    /// </summary>
    public interface IMinerControl
    {
        /* ---------------------------------------- */
        /* Commands */
        bool TurnOn();
        bool TurnOff();

        /* ---------------------------------------- */
        /* State */
        CryptoMiningState State { get; }

        /* ---------------------------------------- */
        /* Events */
        event Action<CryptoMiningState> StateChanged;
    }

    public interface IMinerHashRate
    {
        /// <summary>
        /// Subscribers receive the hash rate as a double.
        /// </summary>
        event Action<double> HashRateUpdated;
    }
}
