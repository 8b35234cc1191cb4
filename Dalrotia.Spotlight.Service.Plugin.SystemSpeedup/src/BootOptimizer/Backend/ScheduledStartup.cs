using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Microsoft.Win32.TaskScheduler;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    /// <summary>
    /// Builds the delayed-startup tasks in the Windows Task Scheduler. Each public static entry
    /// point creates a short-lived instance and disposes it, so no scheduler state is kept between
    /// calls.
    /// </summary>
    public sealed class ScheduledStartup : IDisposable
    {
        /// <summary>
        /// The task name for the security test, it's not included into the target image
        /// </summary>
        public const string TestTaskName = @"SecurityTestScheduler";

        /// <summary>
        /// Description for all boot optimizer tasks
        /// </summary>
        private static readonly string OptimizerTasksDescription = @"Dalrotia System Speedup service tasks";

        /// <summary>
        /// Task folder name for all boot optimizer tasks
        /// </summary>
        private static readonly string OptimizerFolder = "Dalrotia System Speedup".Replace("Dalrotia ", @"Dalrotia\");

        /// <summary>
        /// Delayed startup sub folder name
        /// </summary>
        private const string DelayedStartup = "Delayed Startup";

        /// <summary>
        /// Default delayed startup list description
        /// </summary>
        private const string DescriptionTemplate = @"Delayed startup list for {0}";

        /// <summary>
        /// Delay before 1st task starts in seconds
        /// </summary>
        private const int StartDelay = 60;

        /// <summary>
        /// Interval between the tasks start in seconds
        /// </summary>
        private const int TasksInterval = 2;

        /// <summary>
        /// The name, which will be used instead of null UserName for optimizer tasks
        /// </summary>
        private static readonly string OptimizerTasksKey = @"<Speedup tasks>";

        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(ScheduledStartup));

        private readonly Dictionary<string, List<TaskDefinition>> _taskDefList;

        private readonly TaskService _taskService = new TaskService();

        private readonly bool _initialized;

        public ScheduledStartup()
        {
            try
            {
                // The delayed folder is created eagerly so later GetFolder calls on per-user
                // subfolders have a parent. If creation fails, _initialized stays false and every
                // public entry point returns false.
                var delayedTasksPath = Path.Combine(OptimizerFolder, DelayedStartup);
                TaskFolder optimizerFolder = _taskService.GetFolder(delayedTasksPath);
                if (optimizerFolder == null)
                {
                    Logger.Warning("Delayed task folder not found, therefore creating it");
                    optimizerFolder = _taskService.RootFolder.CreateFolder(delayedTasksPath);
                    if (optimizerFolder == null)
                    {
                        Logger.Error("Delayed tasks folder couldn't be created");
                        return;
                    }
                }

                // Only the folder's existence matters here; the handle is released at once and
                // folders are fetched again per operation.
                optimizerFolder.Dispose();
                _taskDefList = new Dictionary<string, List<TaskDefinition>>();
                _initialized = true;
            }
            catch (Exception ex)
            {
                // Any exception leaves _initialized false and _taskDefList null. Callers must
                // check _initialized before using any other member.
                Logger.Error(ex, "Can't initialize ScheduledStartup, error = {ExceptionType}, {ExceptionMessage}", ex.GetType().Name, ex.Message);
            }
        }

        #region public Methods

        /// <summary>
        /// Update the scheduler
        /// </summary>
        /// <param name="items"></param>
        /// <returns>Update status</returns>
        public static bool Update(List<IStartupItemBase> items)
        {
            Logger.Information("Update scheduled startup tasks");

            using (var scheduler = new ScheduledStartup())
            {
                if (!scheduler._initialized)
                {
                    return false;
                }

                var enabledItems = new List<IStartupItemBase>();
                var disabledItems = new List<IStartupItemBase>();

                foreach (var item in items)
                {
                    // Service and scheduler items are never turned into delayed tasks, so they are
                    // skipped in both lists.
                    if (item is IServiceStartupItem || item is ISchedulerStartupItem)
                    {
                        continue;
                    }

                    // The test task is always treated as enabled, whatever its state.
                    if (item.OptimizedState == BootStoreItemState.Delayed || TestTaskName.Equals(item.Title))
                    {
                        enabledItems.Add(item);
                    }
                    else if (item.CurrentState == BootStoreItemState.Delayed)
                    {
                        // Only items that are currently delayed but no longer wanted are removed;
                        // items in any other state are left alone.
                        disabledItems.Add(item);
                    }
                }

                // Remove runs first, and Add is skipped if it fails. Both calls rebuild
                // _taskDefList, so the order matters and the dictionary cannot be shared between
                // them.
                return scheduler.Remove(disabledItems) && scheduler.Add(enabledItems);
            }
        }

        /// <summary>
        /// Clear the scheduler from all optimiser tasks
        /// </summary>
        /// <returns>Update status</returns>
        public static bool Clear()
        {
            Logger.Information("Remove optimizer scheduled startup tasks");
            using (var scheduler = new ScheduledStartup())
            {
                if (!scheduler._initialized)
                {
                    return false;
                }

                return scheduler.RemoveAll();
            }

        }

        /// <summary>
        /// Remove invalid entries from the scheduler
        /// </summary>
        /// <returns>Success/Error</returns>
        public static bool RemoveInvalidEntries()
        {
            using (var scheduler = new ScheduledStartup())
            {
                if (!scheduler._initialized)
                {
                    return false;
                }

                return scheduler.RemoveAllInvalid();
            }
        }

        /// <summary>
        /// Check if the scheduler has any entries
        /// </summary>
        /// <returns>Has entries</returns>
        public static bool AnyEntries()
        {
            using (var scheduler = new ScheduledStartup())
            {
                if (!scheduler._initialized)
                {
                    return false;
                }

                return scheduler.Any();
            }
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            _taskService?.Dispose();
        }

        /// <summary>
        /// Create a new task definition and add it to the dictionary
        /// </summary>
        /// <param name="userName"></param>
        /// <returns>Task definition</returns>
        private TaskDefinition NewTaskDefinition(string userName)
        {
            // Null or empty user names share one "All users" key, which is also the name of the
            // per-user subfolder.
            var userKey = string.IsNullOrEmpty(userName) ? "All users" : userName;

            var description = OptimizerTasksKey.Equals(userName) ? OptimizerTasksDescription : string.Format(DescriptionTemplate, userKey);

            if (!_taskDefList.ContainsKey(userKey))
            {
                _taskDefList.Add(userKey, new List<TaskDefinition>());
            }

            var newTask = _taskService.NewTask();

            // Empty users and the optimizer key run as the Authenticated Users group, since there
            // is no single account to bind the task to.
            if (string.IsNullOrEmpty(userName) || userName.Equals(OptimizerTasksKey))
            {
                // it's some system startup, don't use UserId
                newTask.Principal.GroupId = "S-1-5-11"; // group of NT AUTHORITY\\Authenticated Users
                newTask.Principal.LogonType = TaskLogonType.Group;
            }
            else
            {
                newTask.Principal.UserId = userName;
                newTask.Principal.LogonType = TaskLogonType.InteractiveToken;
            }

            newTask.RegistrationInfo.Author = ProductDefinitions.ServiceDisplayName;
            newTask.RegistrationInfo.Description = description;
            newTask.Settings.StartWhenAvailable = true;
            newTask.Settings.ExecutionTimeLimit = TimeSpan.Zero; // disable time limit
            newTask.Settings.DisallowStartIfOnBatteries = false;// start even if it's in low power mode
            newTask.Settings.MultipleInstances = TaskInstancesPolicy.Parallel;//start multiple instances even if it runs

            // An empty trigger UserId fires at any user's logon. A null user name is passed
            // through unchanged.
            newTask.Triggers.Add(new LogonTrigger
            {
                UserId = OptimizerTasksKey.Equals(userName) ? string.Empty : userName, // any user
            });

            // Each call appends a new definition under the key, even when the key already exists.
            // Every startup item therefore gets its own task.
            _taskDefList[userKey].Add(newTask);

            return newTask;
        }

        /// <summary>
        /// Check if the file will be supported by sceduler
        /// Actually it crashes the service
        /// https://forums.mydigitallife.net/threads/c-scheduled-task-using-microsoft-win32-taskscheduler.75730/page-6#post-1921911
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>File type supported</returns>
        private bool IsSupportedFileType(string fileName)
        {
            // Only .exe and .bat targets are registered directly. Other targets are routed through
            // the service worker in GetTaskParameters, because the scheduler cannot run them.
            return fileName.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase) || fileName.EndsWith(".bat", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Create and add the task definitions to the dictionary
        /// </summary>
        /// <param name="items"></param>
        private void CreateTaskDefinitions(List<IStartupItemBase> items)
        {
            // Cleared on every call so that Remove and Add, run on the same instance, never see
            // each other's definitions.
            _taskDefList.Clear();

            foreach (var item in items)
            {
                // optimizer service was already started, so ignore service start items
                if (item is IServiceStartupItem)
                {
                    continue;
                }

                // The target path is quoted so that paths with spaces survive. RemoveInvalidTasks
                // trims these quotes again before checking the file.
                var (filename, commandLine, userName) = GetTaskParameters(item);

                using (var newAction = new ExecAction("\"" + filename + "\"", commandLine))
                {
                    if (item.Title.Equals(TestTaskName))
                    {
                        userName = OptimizerTasksKey; // no user on updates
                    }

                    var task = NewTaskDefinition(userName);
                    // The definition was just created and has no actions yet, so this check never
                    // matches. Each item still gets exactly one action.
                    if (task.Actions.Any(action => action.Equals(newAction)))
                    {
                        continue;
                    }

                    task.Actions.Add(newAction);
                }
            }
        }

        /// <summary>
        /// Fill target filename, command line and user name from item
        /// </summary>
        private (string, string, string) GetTaskParameters(IStartupItemBase item)
        {
            var filenName = string.Empty;
            string commandLine = string.Empty;
            string userName = string.Empty;

            // fill in values for a file item
            if (item is IFileStartupItem fileItem)
            {
                // A backup copy, when present, takes priority over the original file name.
                filenName = !string.IsNullOrWhiteSpace(fileItem.BackupFile) ? fileItem.BackupFile : fileItem.ItemFileName;
                commandLine = fileItem.CmdArgs;
                userName = fileItem.UserName;
            }

            // fill in values for a registry item
            if (item is IRegistryStartupItem registryItem)
            {
                filenName = FileUtils.GetCmdTarget(registryItem.Value);
                commandLine = FileUtils.GetCmdArguments(registryItem.Value);
                userName = registryItem.UserName;
            }

            Logger.Verbose("Delayed item: {FileName}", filenName);
            if (!IsSupportedFileType(filenName))
            {
                Logger.Debug("File \"{FileName}\" is not supported by scheduler,", filenName);
                // Unsupported targets become an argument to the worker. For example, "a.lnk" with
                // "-x" becomes "<taskId> "a.lnk" -x" and runs ServiceWorkerPath. Trim removes the
                // trailing space when there are no arguments.
                commandLine = $"{WorkerTaskId.TaskOptimizerDelayedLaunch} \"{filenName}\" {commandLine}".Trim();
                filenName = ProductDefinitions.ServiceWorkerPath;
                Logger.Debug("use \"{FileName}\" {Arguments} instead", filenName, commandLine);
            }
            else
            {
                Logger.Verbose("supported {Title} {FileName}", item.Title, filenName);
            }

            // sceduler doesn't support "" for empty command line
            if (string.IsNullOrWhiteSpace(commandLine))
            {
                // Null rather than empty, because the scheduler rejects "" as an argument string.
                commandLine = null;
            }

            return (filenName, commandLine, userName);
        }

        /// <summary>
        /// Remove all tasks in the initial optimizer folder
        /// </summary>
        /// <param name="taskFolder"></param>
        private void RemoveAllTasks(TaskFolder taskFolder)
        {
            // Deletes every task in the folder, not just the ones belonging to the optimizer.
            foreach (Task task in taskFolder.Tasks)
            {
                taskFolder.DeleteTask(task.Name);
            }
        }

        /// <summary>
        /// Remove all invalid tasks in the given folder
        /// </summary>
        /// <param name="taskFolder"></param>
        private void RemoveInvalidTasks(TaskFolder taskFolder)
        {
            foreach (Task task in taskFolder.Tasks)
            {
                // Assumes every task in these folders has an ExecAction as its first action. Any
                // other action type throws and ends the whole pass in the caller's catch.
                var action = (ExecAction)task.Definition.Actions[0];
                // The path was stored with surrounding quotes, which are stripped before the
                // existence check.
                var cmd = action.Path.Trim('"');
                if (!FileUtils.FileExistsEnv(cmd))
                {
                    Logger.Warning("Deleted scheduled task {Name} because its target doesn't exist ({FileName})", task.Name, cmd);
                    taskFolder.DeleteTask(task.Name);
                    continue;
                }

                // remove invalid file types too
                if (!IsSupportedFileType(cmd))
                {
                    Logger.Warning("Deleted scheduled task {Name} because it contains an unsupported target ({FileName})", task.Name, cmd);
                    taskFolder.DeleteTask(task.Name);
                }
            }
        }

        /// <summary>
        /// CHeck if both task definitions use the same path and arguments
        /// </summary>
        /// <param name="taskDef1"></param>
        /// <param name="taskDef2"></param>
        private bool TaskDefEquals(TaskDefinition taskDef1, TaskDefinition taskDef2)
        {
            var action1 = (ExecAction)taskDef1.Actions[0];
            var action2 = (ExecAction)taskDef2.Actions[0];

            // Tasks are matched only on path and arguments. User, trigger and delay are ignored.
            return action1.Path == action2.Path && action1.Arguments == action2.Arguments;
        }

        /// <summary>
        /// Create new tasks for all given startup items
        /// </summary>
        /// <param name="items"></param>
        /// <returns>Operation passed</returns>
        private bool Add(List<IStartupItemBase> items)
        {
            try
            {
                Logger.Information("Add {Count} scheduled startup items", items.Count);

                CreateTaskDefinitions(items);

                // A single delay counter runs across all users, so delays keep growing from one
                // user folder to the next. For example, user A gets 60, 62 and 64 seconds, and
                // user B then starts at 66.
                var startDelay = StartDelay;

                foreach (string userName in _taskDefList.Keys)
                {
                    if (OptimizerTasksKey.Equals(userName))
                    {
                        // The optimizer key holds only the test task. Only its first definition is
                        // registered, and the existing test task is deleted first so that it is
                        // replaced.
                        using (var optimizerFolder = _taskService.GetFolder(OptimizerFolder) ?? _taskService.RootFolder.CreateFolder(OptimizerFolder))
                        {
                            if (optimizerFolder.Tasks.Exists(TestTaskName))
                            {
                                optimizerFolder.DeleteTask(TestTaskName);
                            }
                            optimizerFolder.RegisterTaskDefinition(TestTaskName, _taskDefList[userName][0])?.Dispose();
                        }
                    }
                    else
                    {
                        AddTasks(userName, ref startDelay);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Can't add startup items to scheduler: {Message}", ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Register tasks in the startup folder of the optimizer
        /// Previous tasks in the folder will be removed, then merged with new ones and registered again. 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="nextStartDelay"></param>
        private void AddTasks(string key, ref int nextStartDelay)
        {
            // The key, meaning the user name or "All users", becomes a subfolder name, so it must
            // be valid as a scheduler path segment.
            var taskFolder = Path.Combine(OptimizerFolder, DelayedStartup, key);
            TaskFolder folder = _taskService.GetFolder(taskFolder);

            try
            {
                if (folder != null)
                {
                    var userTaskDefs = new List<TaskDefinition>();

                    // Copy all old task definitions [e.g. SYSTEM, Admin]
                    foreach (Task task in folder.Tasks)
                    {
                        // If same command line and file name is found, don't copy the task because new values will overwrite it
                        if (!_taskDefList[key].Any(taskDef => TaskDefEquals(taskDef, task.Definition)))
                        {
                            userTaskDefs.Add(task.Definition);
                        }
                    }

                    // Add back old task definitions
                    if (userTaskDefs.Any())
                    {
                        _taskDefList[key].AddRange(userTaskDefs);
                    }

                    // Delete all old tasks
                    RemoveAllTasks(folder);
                }
                else
                {
                    folder = _taskService.RootFolder.CreateFolder(taskFolder);
                }

                var counter = 1;
                foreach (var taskDefinition in _taskDefList[key])
                {
                    ((LogonTrigger)taskDefinition.Triggers[0]).Delay = new TimeSpan(0, 0, nextStartDelay);
                    // If registration fails partway, the tasks deleted above are not restored.
                    folder.RegisterTaskDefinition(counter.ToString(), taskDefinition)?.Dispose();

                    counter++;
                    nextStartDelay += TasksInterval;
                }
            }
            finally
            {
                folder?.Dispose();
            }
        }

        /// <summary>
        /// Remove tasks
        /// </summary>
        /// <param name="items"></param>
        /// <returns>Operation passed</returns>
        private bool Remove(List<IStartupItemBase> items)
        {
            try
            {
                Logger.Information("Remove {Count} scheduled startup items", items.Count);

                CreateTaskDefinitions(items);

                foreach (var key in _taskDefList.Keys)
                {
                    RemoveTasks(key);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Can't remove startup items from scheduler: {Message}", ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Remove tasks from the startup folder of the optimizer
        /// Previous tasks in the folder will be removed, then the tasks to keep will be registered again.
        /// </summary>
        /// <param name="key"></param>
        private void RemoveTasks(string key)
        {
            var taskFolder = Path.Combine(OptimizerFolder, DelayedStartup, key);

            var taskDefs = new List<TaskDefinition>();

            using (var folder = _taskService.GetFolder(taskFolder))
            {
                if (folder == null)
                {
                    return;
                }

                foreach (Task task in folder.Tasks)
                {
                    // Tasks that match an item being removed are dropped. Everything else is
                    // renumbered and registered again without changing its delay.
                    if (!_taskDefList[key].Any(taskDef => TaskDefEquals(taskDef, task.Definition)))
                    {
                        taskDefs.Add(task.Definition);
                    }
                }

                RemoveAllTasks(folder);

                // The per-user folder stays in place even when it ends up empty.
                if (!taskDefs.Any())
                {
                    return;
                }

                var counter = 1;
                foreach (var taskDefinition in taskDefs)
                {
                    folder.RegisterTaskDefinition(counter.ToString(), taskDefinition)?.Dispose();

                    counter++;
                }
            }
        }

        /// <summary>
        /// Remove all tasks in the optimizer tasks folder and its sub folders
        /// </summary>
        /// <returns>Operation passed</returns>
        private bool RemoveAll()
        {
            try
            {
                using (var delayedFolder = _taskService.GetFolder(Path.Combine(OptimizerFolder, DelayedStartup)))
                {
                    if (delayedFolder != null)
                    {
                        // A subfolder has to be emptied before the scheduler allows it to be
                        // deleted.
                        foreach (TaskFolder subFolder in delayedFolder.SubFolders)
                        {
                            RemoveAllTasks(subFolder);
                            delayedFolder.DeleteFolder(subFolder.Name);
                        }
                    }
                }

                using (var optimizerFolder = _taskService.GetFolder(OptimizerFolder))
                {
                    optimizerFolder?.DeleteFolder(DelayedStartup);
                    // No exception is raised if the test task is missing, so Clear also works
                    // after a partial setup.
                    optimizerFolder?.DeleteTask(TestTaskName, exceptionOnNotExists: false);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Can't remove all startup items from scheduler: {Message}", ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Remove all invalid tasks in the optimizer tasks folder and its sub folders
        /// </summary>
        /// <returns>Operation passed</returns>
        private bool RemoveAllInvalid()
        {
            try
            {
                using (var delayedFolder = _taskService.GetFolder(Path.Combine(OptimizerFolder, DelayedStartup)))
                {
                    if (delayedFolder != null)
                    {
                        foreach (TaskFolder subFolder in delayedFolder.SubFolders)
                        {
                            RemoveInvalidTasks(subFolder);
                        }
                    }
                }

                using (var optimizerFolder = _taskService.GetFolder(OptimizerFolder))
                {
                    if (optimizerFolder != null)
                    {
                        // This covers tasks directly in the top folder, such as the test task,
                        // which has no per-user subfolder.
                        RemoveInvalidTasks(optimizerFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error on removing invalid entries from scheduler: {Message}", ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if any entry found
        /// </summary>
        /// <returns></returns>
        private bool Any()
        {
            try
            {
                using (var delayedFolder = _taskService.GetFolder(Path.Combine(OptimizerFolder, DelayedStartup)))
                {
                    // If the delayed folder is missing, this throws. The exception is caught and
                    // logged, and the result is false.
                    foreach (TaskFolder subFolder in delayedFolder.SubFolders)
                    {
                        if (subFolder.AllTasks.Any())
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error on checking for any entries in scheduler: {Message}", ex.Message);
            }

            return false;
        }
    }
}
