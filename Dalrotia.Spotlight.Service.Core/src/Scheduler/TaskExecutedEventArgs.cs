/*
 * Event data for a scheduler task run: which task ran, the mode it ran in, and whether it reported
 * success.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public class TaskExecutedEventArgs : EventArgs
    {
        #region properties

        public Guid TaskId { get; set; }

        public ExecuteMode Mode { get; set; }

        public bool Result { get; set; }

        #endregion
    }
}
