using System;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.Miner
{
    public interface IMinerProcess
    {
        /// <summary>
        /// Wraps the external miner executable named by FileName; OnExited covers only unexpected
        /// closes, not Terminate.
        /// </summary>
        string FileName { get; }

        /* ---------------------------------------- */
        /* Commands */
        bool Launch(string arguments);

        // Make sure everything stops.
        bool Terminate();
        bool IsRunning();
        int GetPid();

        /* ---------------------------------------- */
        /* Events */
        // Notifies there was an unexpected close :(.
        event Action OnExited;
    }
}
