using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    /// <summary>
    /// Keeps the queue ordered by schedule type and fills it from the back.
    /// </summary>
    internal class DefaultNotificationInserter : INotificationInserter
    {
        /// <inheritdoc/>
        public virtual bool Insert(InProductMessageJob job, List<InProductMessageJob> jobQueue, out InProductMessageJob replacedJob)
        {
            replacedJob = null;

            // Go backwards to properly count if job can't be updated (i.e notification count update) and job with a higher priority was added
            for (int i = jobQueue.Count - 1; i >= 0; i--)
            {
                if (CanUpdate(jobQueue[i]))
                {
                    jobQueue[i] = GetUpdatedJob(jobQueue[i]);
                    return true;
                }

                // The first not-ready job from the back with a schedule type no greater than the
                // new one marks the insertion point. Ready jobs are skipped so they are never
                // displaced.
                if (!jobQueue[i].Ready && jobQueue[i].Configuration.ScheduleType <= job.Configuration.ScheduleType)
                {
                    // An Immediately job takes that slot, and the displaced job is handed back to
                    // the caller through replacedJob.
                    if (ShouldReplaceNotificationBySchedule(job.Configuration.ScheduleType))
                    {
                        replacedJob = jobQueue[i];
                        jobQueue[i] = job;
                    }
                    else
                    {
                        jobQueue.Insert(i + 1, job);
                    }

                    return true;
                }
            }

            // No suitable slot was found, so the job goes to the front. This also covers an empty
            // queue.
            jobQueue.Insert(0, job);
            return true;
        }

        /// <summary>
        /// Called on job before insertion to check if it is the same as job and updating of its parameters instead of creating new instance is needed.
        /// </summary>
        /// <param name="job">Job to found updated job for before insertion.</param>
        /// <returns>True if job was updated and should not be added to queue.</returns>
        protected virtual bool CanUpdate(InProductMessageJob job)
        {
            // The default never merges jobs, so every insert adds or replaces one.
            return false;
        }

        /// <summary>
        /// Called on job before insertion to allow update of job as it is opaque to messaging management logic.
        /// Should be used with <see cref="CanUpdate"/> as non updated jobs are considered new and added to queue.
        /// </summary>
        /// <param name="job">Job to update.</param>
        /// <returns>Updated job, can be the same job that is passed in.</returns>
        protected virtual InProductMessageJob GetUpdatedJob(InProductMessageJob job)
        {
            return job;
        }

        private static bool ShouldReplaceNotificationBySchedule(ScheduleType scheduleType)
        {
            return scheduleType == ScheduleType.Immediately;
        }
    }
}
