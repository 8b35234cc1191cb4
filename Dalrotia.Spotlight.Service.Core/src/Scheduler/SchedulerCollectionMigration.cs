using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    /// <summary>
    /// Migrates the scheduler task collection into a collection with a new name.
    /// </summary>
    [ExportEx(typeof(IStartupMigration))]
    public class SchedulerCollectionMigration : IStartupMigration
    {
        /// <summary>
        /// Renaming either constant orphans existing data: the old name is what installed machines
        /// already hold, the new one is what SchedulerTaskStorage reads and writes.
        /// </summary>
        public const string OldTaskDbTableName = "SchedulerTasks";
        public const string TasksDbTableName = "SchedulerTasksV2";
        
        private readonly ILogger _logger = LoggerFactory.GetLogger<SchedulerCollectionMigration>();
        private readonly ISecureDatabaseService _databaseService;
        private readonly IGlobalSettings _settings;
        
        public SchedulerCollectionMigration(ISecureDatabaseService databaseService, IGlobalSettings settings)
        {
            _databaseService = databaseService;
            _settings = settings;
        }

        public void Run()
        {
            // The flag makes this a one-shot step; once true, later starts skip even the
            // collection check.
            if (_settings.Read(SettingsSections.Scheduler, "MigrationPerformed", false))
            {
                return;
            }

            // Starts true so a machine with nothing to migrate is still marked done and not
            // checked again.
            var isMigrationSuccessful = true;
            if (IsMigrationRequired())
            {
                isMigrationSuccessful = PerformCollectionMigration();
            }
            
            // A failed copy writes false, so the migration is retried on the next start.
            _settings.Write(SettingsSections.Scheduler, "MigrationPerformed", isMigrationSuccessful);
        }

        // the migration is required when the old task table exists and the new one does not
        private bool IsMigrationRequired()
        {
            var collectionNames = _databaseService.GetCollectionNames();
            var oldTasksExist = collectionNames.Contains(OldTaskDbTableName);
            var newTasksExist = collectionNames.Contains(TasksDbTableName);

            return oldTasksExist && !newTasksExist;
        }
        
        // the upgrade works as following:
        // 1. read all the old scheduler tasks
        // 2. create a new empty collection
        // 3. insert old data in new collection
        private bool PerformCollectionMigration()
        {
            // The old table is read but never deleted, so a retry always has its source.
            var tasks = _databaseService.GetCollection<SchedulerTask>(OldTaskDbTableName);
            if (!_databaseService.CreateOrRewriteCollection(TasksDbTableName, tasks))
            {
                _logger.Error("Unable to perform migration of scheduler task from {OldCollectionName} to {NewCollectionName}", OldTaskDbTableName , TasksDbTableName);
                return false;
            }
            
            return true;
        }
    }
}
