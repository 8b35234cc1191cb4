/*
 * Holds the minimum, expected and maximum durations of scan progress, all settable after the
 * parameterless constructor.
 */
using System;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    public class ScanProgressConfiguration
    {
        public TimeSpan MinDuration { set; get; }
        public TimeSpan ExpectedDuration { set; get; }
        public TimeSpan MaxDuration { set; get; }

        public ScanProgressConfiguration() // needed for deserialization
        {
        }
    }
}
