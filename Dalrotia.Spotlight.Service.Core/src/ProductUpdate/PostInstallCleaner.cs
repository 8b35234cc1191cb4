/*
 * Scheduler job that deletes leftovers older than seven days from three fixed product folders.
 * Execute computes one cutoff and passes it to a recursive CleanDirectory for each root.
 * Subfolders are removed once they are old and end up empty, while the roots themselves are kept.
 */
using System;
using System.Linq;
using System.IO;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Scheduler;

namespace Dalrotia.Spotlight.Service.Core.ProductUpdate
{
    [ExportEx(typeof(ISchedulerExecutor))]
    internal class PostInstallCleaner : ISchedulerExecutor
    {
        private readonly IFileSystemBackend _fileSystem;
        private readonly IClock _clock;

        private static readonly string[] FoldersToClean = new[]
        {
            ProductDefinitions.TempFilePath,
            ProductDefinitions.UpdateDownloadLocation,
            ProductDefinitions.UpdateDownloadLocationThirdParty
        };

        public PostInstallCleaner(IFileSystemBackend fileSystem, IClock clock)
        {
            _fileSystem = fileSystem;
            _clock = clock;
        }

        public Guid ExecutorId => Definitions.Executors[TaskExecutor.CleanUpInstallers];

        /// <summary>
        /// Both checks accept every mode and argument, so the scheduler may always run this job.
        /// </summary>
        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            return true;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            // Example: with Now on day 30 the cutoff is day 23, and anything last written on day
            // 22 qualifies.
            var threshold = _clock.Now.AddDays(-7);

            FoldersToClean.ForEach(folder => { CleanDirectory(folder, threshold); });
            return true;
        }

        // > deleteSelfIfEmpty flag defines whether to delete the initial folder passed to the function
        private void CleanDirectory(string path, DateTime threshold, bool deleteSelfIfEmpty = false)
        {
            // Only subfolders whose own last write time is before the cutoff are entered; a
            // recently touched subfolder is skipped whole, including any old files inside it.
            _fileSystem.GetDirectories(path, "*")
                .Where(dir => dir.LastWriteTime < threshold)
                .ForEach(dir => { CleanDirectory(dir.FullName, threshold, true); });

            _fileSystem.GetFiles(path, "*.*", SearchOption.TopDirectoryOnly)
                .Where(file => file.LastWriteTime < threshold)
                .ForEach(file => { _fileSystem.DeleteFile(file.FullName); });

            // A nested folder is deleted only when it is empty after the file pass; for example,
            // an old folder that still holds a two-day-old file survives.
            if (deleteSelfIfEmpty && _fileSystem.IsDirectoryEmpty(path))
            {
                _fileSystem.DeleteDirectory(path);
            }
        }
    }
}
