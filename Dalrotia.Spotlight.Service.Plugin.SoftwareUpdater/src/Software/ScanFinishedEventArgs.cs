/*
 * Event payload holding a scan's final ScanState and the ProductDictionary it produced. Both are
 * set once in the constructor and exposed through getter-only properties.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    /// <summary>
    /// Contains information related to the scan complete event.
    /// </summary>
    public class ScanFinishedEventArgs : EventArgs
    {
        public ScanFinishedEventArgs(ScanState state, ProductDictionary products)
        {
            State = state;
            Products = products;
        }

        public ScanState State { get; }
        public ProductDictionary Products { get; }
    }
}
