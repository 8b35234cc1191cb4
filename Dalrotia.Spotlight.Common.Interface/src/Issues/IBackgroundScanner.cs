/*
 * Starts a background scan, reports completion through ScanFinished, and returns findings as a
 * Maybe that can hold no value; a separate event covers cleared results.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    public interface IBackgroundScanner
    {
        void StartScan();

        event EventHandler<BackgroundScanFinishedEventArgs> ScanFinished;
        event EventHandler ScanResultsCleared;

        void ClearScanResults();
        Maybe<IEnumerable<Finding>> GetFindings();
    }
}
