/*
 * Scheduler store contract with a Predefined array and a Custom ObservableCollection of
 * SchedulerEntryViewModel, so bound views see changes to Custom entries. InitAdd returns an entry
 * for an AvScanProfile, and CommitAdd accepts an entry and returns a Guid.
 */
using System;
using System.Collections.ObjectModel;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler
{
    public interface ISchedulerStore
    {
        SchedulerEntryViewModel[] Predefined { get; }

        ObservableCollection<SchedulerEntryViewModel> Custom { get; }

        Guid CommitAdd(SchedulerEntryViewModel entry);

        SchedulerEntryViewModel InitAdd(AvScanProfile profile);

        void UpdateJobs();

        void Delete(SchedulerEntryViewModel schedulerEntryVm);

        /// <summary>
        /// Takes an existing entry and returns a SchedulerEntryViewModel to work on.
        /// </summary>
        SchedulerEntryViewModel InitEdit(SchedulerEntryViewModel entry);
    }
}
