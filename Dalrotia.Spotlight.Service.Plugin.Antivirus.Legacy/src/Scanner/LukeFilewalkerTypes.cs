/*
 * Declares the contracts for writing a temporary scan profile and for starting the scanner process
 * and waiting on it by pid.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scanner
{
    public interface ICustomScanConfig
    {
        string Create(string[] locations);
    }

    public interface ILukeFilewalker
    {
        int StartLukeFilewalker(string profile, bool silent);
        bool WaitForLukeFilewalker(int pid, TimeSpan timeout);
    }
}
