/*
 * Driver updater service messages: an update request identified by a Guid string, plus scan and
 * update responses that carry their results as strings.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region Update

    [Serializable]
    public class DriverUpdaterServiceUpdateArgs : DefaultArgs
        {
        public string Guid { get; set; }
    }

    #endregion

    #region ScanResponse

    [Serializable]
    public class DriverUpdaterServiceScanResponseArgs : DefaultArgs
        {
        public string AllProductList { get; set; }

                /// <summary>
                /// Reports whether the scan was cancelled instead of completing.
                /// </summary>
                public bool IsCancelled { get; set; }
    }

    #endregion

    #region UpdateResponse

    [Serializable]
    public class DriverUpdaterServiceUpdateResponseArgs : DefaultArgs
        {
        public string Result { get; set; }
    }

    #endregion
}
