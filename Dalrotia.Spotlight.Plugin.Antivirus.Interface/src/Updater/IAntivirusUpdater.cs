using Dalrotia.Functional;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater
{
    /// <summary>
    /// Uses the Updater UpdateResult, which differs in values from the Common one of the same name.
    /// </summary>
    public interface IAntivirusUpdater
    {
        /// <summary>
        /// Triggered, when update progress or update status changes
        /// </summary>
        event EventHandler StatusChanged;

        /// <summary>
        /// Returns true, if update is running right now
        /// </summary>
        bool IsUpdating { get; }

        /// <summary>
        /// Gets the current update progress from 0 to 100
        /// </summary>
        Maybe<int> UpdateProgress { get; }

        /// <summary>
        /// Result of the last update 
        /// </summary>
        UpdateResult LastUpdateResult { get; }

        /// <summary>
        /// Start update
        /// </summary>
        /// <returns>True, if update can be run</returns>
        bool StartUpdate(bool forceUpdate = false);

        /// <summary>
        /// Fix update issues
        /// </summary>
        void FixUpdateErrors();

        /// <summary>
        /// Return the date and time of the last successful update if any
        /// </summary>
        /// <returns></returns>
        Maybe<DateTime> GetLastSuccessfulUpdateTimestamp();
    }
}
