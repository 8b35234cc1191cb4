/*
 * Event arguments for a finished updater scan, carrying the dictionary of products found and the
 * final scan state.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SoftwareUpdaterScanFinishedArgs : DefaultArgs
    {
        public ProductDictionary Products { get; set; }
        public ScanState State { get; set; }
    }
}
