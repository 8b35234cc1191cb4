/*
 * Tracks, per scheduler task, whether a reboot has happened since one was requested, using a flag
 * file under the common application data folder. SetRebootRequiredState creates the file and asks
 * the file system to delete it on reboot. IsRebootPerformedSinceLastStart treats a missing file as
 * a completed reboot.
 */
using System;
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    [ExportEx(typeof(IRebootStateHelper))]
    public class RebootStateHelper : IRebootStateHelper
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly string _schedulerPath;

        public RebootStateHelper(IFileSystemBackend fileSystemBackend, IEnvironment environment)
        {
            _fileSystemBackend = fileSystemBackend;
            _schedulerPath = Path.Combine(environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductDefinitions.CompanyName, "Security", "Scheduler");
        }

        public bool IsRebootPerformedSinceLastStart(SchedulerTask task)
        {
            // A task that was never flagged also has no file, so it reports true.
            return !_fileSystemBackend.FileExists(GetRebootPendingFlagFileName(task));
        }

        public void SetRebootRequiredState(SchedulerTask task)
        {
            _fileSystemBackend.CreateDirectory(_schedulerPath);

            string filename = GetRebootPendingFlagFileName(task);
            // If the file cannot be created, no flag exists and the task reads as already
            // rebooted.
            if (!_fileSystemBackend.CreateFile(filename))
            {
                return;
            }

            // Without scheduled deletion the file would outlive reboots and keep reporting false,
            // so it is removed instead.
            if (!_fileSystemBackend.ScheduleDeleteAfterReboot(filename))
            {
                _fileSystemBackend.DeleteFile(filename);
            }
        }

        private string GetRebootPendingFlagFileName(SchedulerTask task)
        {
            // A task named Scan with id 7 maps to Scan-7.rebootpending.
            return Path.Combine(_schedulerPath, $"{task.Name}-{task.TaskId}.rebootpending");
        }
    }
}
