/*
 * In-product message lifecycle messages: a plain carrier, a closed notice with its CloseReason,
 * and a shown notice that can ask for telemetry to be skipped.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region IpmArgs

    [Serializable]
    public class InProductMessageArgs : DefaultArgs
    {
        public InProductMessage Message { get; set; }
    }

    #endregion

    #region IpmClosedArgs

    [Serializable]
    public class InProductMessageClosedArgs : DefaultArgs
    {
        public InProductMessage Message { get; set; }

        public CloseReason CloseReason { get; set; }
    }

    #endregion IpmClosedArgs

    #region IpmShownArgs

    [Serializable]
    public class InProductMessageShownArgs : DefaultArgs
    {
        public InProductMessage Message { get; set; }

        /// <summary>
        /// When true, showing this message is meant not to be recorded in telemetry.
        /// </summary>
        public bool SuppressTelemetry { get; set; }
    }

    #endregion
}
