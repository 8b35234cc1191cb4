/*
 * Starts a hidden scan and returns a bool. It can show the results later and raises ScanFinished.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public interface IScheduledSmartScan
    {
        event EventHandler ScanFinished;
        bool StartHidden();
        void ShowResults();
    }
}
