/*
 * Carries out scheduler operations by task name and folder path: existence and enabled checks,
 * delay checks, listing, registration from XML, lookup, deletion, update and running. Every method
 * opens its own TaskService and disposes it before returning, so no state is shared between calls.
 * Failures are caught and logged, and the caller gets false, null, an empty list or nothing.
 * FindTask and OpenTask do the name-and-folder lookup for the check methods. GetAllTasks and
 * GetTask turn each found task into a ScheduledTask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Microsoft.Win32.TaskScheduler;
using Serilog;

namespace Dalrotia.Spotlight.Backends
{
    /// <summary>
    /// Scheduler implements the ISchedulerBackend to param defined tasks
    /// </summary>
    [ExportEx(typeof(ISchedulerBackend))]
    public class SchedulerBackend : ISchedulerBackend
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SchedulerBackend>();

        /// <summary>
        /// Check if the task with taskName exists
        /// </summary>
        /// <param name="taskName">The name of the task</param>
        /// <param name="taskPath">The full path to the task folder</param>
        /// <returns>true if exists, false if not</returns>
        public bool TaskExists(string taskName, string taskPath)
        {
            // FindTask already logs and absorbs errors, so this reports only whether a matching
            // task was found.
            using (var service = new TaskService())
            {
                return FindTask(service, taskName, taskPath) != null;
            }
        }

        /// <summary>
        /// Enable/Disable the task with the specified parameters.
        /// </summary>
        /// <param name="taskName">The name of the task.</param>
        /// <param name="taskPath">The task folder.</param>
        /// <param name="isEnabled">Whether task should be enabled or disabled.</param>
        /// <returns>True if the operation succeeds.</returns>
        public bool EnableTask(string taskName, string taskPath, bool isEnabled)
        {
            using (var service = new TaskService())
            {
                try
                {
                    var task = OpenTask(service, taskName, taskPath);
                    if (task == default)
                    {
                        // False covers both a missing task, already logged by OpenTask, and a
                        // thrown exception.
                        return false;
                    }

                    task.Enabled = isEnabled;
                    return true;
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to enable task: {TaskName}, {TaskPath}, {IsEnabled}", taskName, taskPath, isEnabled);
                    return false;
                }
            }
        }

        /// <summary>
        /// The return value only says whether the task was found and read; isEnabled stays false on
        /// every failure path, so callers must check the return value first.
        /// </summary>
        public bool IsTaskEnabled(string taskName, string taskPath, out bool isEnabled)
        {
            isEnabled = false;
            using (var service = new TaskService())
            {
                try
                {
                    var task = OpenTask(service, taskName, taskPath);
                    if (task == default)
                    {
                        return false;
                    }

                    isEnabled = task.Enabled;
                    return true;
                }
                catch (Exception e)
                {
                    // One specific COM error code is logged as a warning about a damaged task, and
                    // any other exception is logged as an error; both cases return false.
                    if (e is COMException c && c.ErrorCode == -2147216607)
                    {
                        _logger.Warning(e, "Task is damaged, unable to get enabled: {TaskName}, {TaskPath}", taskName, taskPath);
                    }
                    else
                    {
                        _logger.Error(e, "Failed to get task enabled: {TaskName}, {TaskPath}", taskName, taskPath);
                    }
                    return false;
                }
            }
        }

        public bool IsTaskDelayed(string taskName, string taskPath, out bool isDelayed)
        {
            isDelayed = false;
            using (var service = new TaskService())
            {
                try
                {
                    var task = OpenTask(service, taskName, taskPath);
                    if (task == default)
                    {
                        return false;
                    }

                    foreach (var trigger in task.Definition.Triggers)
                    {
                        // This uses the same startup rule as ScheduledTask, but it also needs a
                        // delay above zero; the loop stops at the first such trigger.
                        if (ScheduledTask.TriggerIsStartupType(trigger))
                        {
                            if (trigger is ITriggerDelay trgDelay &&
                                trgDelay.Delay > TimeSpan.Zero)
                            {
                                isDelayed = true;
                                break;
                            }
                        }
                    }

                    // True here means the task was read, whether or not any trigger was delayed.
                    return true;
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to get task delayed: {TaskName}, {TaskPath}, {IsDelayed}", taskName, taskPath, isDelayed);
                    return false;
                }
            }
        }


        /// <summary>
        /// Get all scheduler tasks.
        /// </summary>
        /// <returns>The list of tasks.</returns>
        public IEnumerable<IScheduledTask> GetAllTasks()
        {
            IEnumerable<Task> tasks;
            using (var service = new TaskService())
            {
                try
                {
                    // AllTasks is fully enumerated while the service is still open, so folder
                    // walking errors are caught here and logged.
                    tasks = service.AllTasks.ToList();
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to get all tasks");
                    // On failure the caller gets an empty sequence instead of an exception.
                    tasks = new List<Task>();
                }
            }
            // The wrappers are built after the service block has ended.
            return tasks.Select(item => new ScheduledTask(item)).ToList();
        }

        /// <summary>
        /// Register a task with the specified params
        /// </summary>
        /// <param name="path">The path of the task to be updated or created.</param>
        /// <param name="xmlText">Task in XML format.</param>
        /// <param name="createType">The creation type.</param>
        public void RegisterTask(string path, string xmlText, TaskCreation createType)
        {
            // Both XML reads happen before the try block, so malformed XML throws from LoadXml
            // straight to the caller instead of being logged.
            var user = GetUserFromXml(xmlText);
            var logonType = GetTaskLogonTypeFromXml(xmlText);
            using (var service = new TaskService())
            {
                try
                {
                    // The task is registered with the user and logon type from the XML and with no
                    // password; the returned Task is disposed at once, because only the
                    // registration is needed.
                    service.RootFolder.RegisterTask(path, xmlText, createType, user, null, logonType, null).Dispose();
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to register task: {Path}, {XmlText}, {CreateType}", path, xmlText, createType);
                }
            }
        }

        /// <summary>
        /// Get the task by name.
        /// </summary>
        /// <param name="taskPath">The task path.</param>
        /// <returns>IScheduledTask instance.</returns>
        public IScheduledTask GetTask(string taskPath)
        {
            Task task;
            using (var service = new TaskService())
            {
                try
                {
                    task = service.GetTask(taskPath);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to get task: {TaskPath}", taskPath);
                    return null;
                }
            }

            // A lookup that finds nothing and a lookup that throws both give null.
            return task == null ? null : new ScheduledTask(task);
        }

        /// <summary>
        /// Delete the task if it exists
        /// </summary>
        /// <param name="taskName">The name of the task</param>
        public void DeleteTask(string taskName)
        {
            using (var service = new TaskService())
            {
                try
                {
                    // Failures are logged and swallowed, so the caller cannot tell whether a task
                    // was deleted.
                    service.RootFolder.DeleteTask(taskName, true);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to delete task: {TaskName}", taskName);
                }
            }
        }

        public void UpdateTask(IScheduledTask task)
        {
            using (var service = new TaskService())
            {
                try
                {
                    // The task's Definition is registered under its Path in the root folder,
                    // replacing what the scheduler has stored for that path.
                    service.RootFolder.RegisterTaskDefinition(task.Path, task.Definition).Dispose();
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to update task: {Name}, {Path}", task.Name, task.Path);
                }
            }
        }

        /// <summary>
        /// Run the task with the specified name.
        /// </summary>
        /// <param name="taskName">The task name.</param>
        public void RunTask(string taskName)
        {
            using (var service = new TaskService())
            {
                try
                {
                    using (var task = service.GetTask(taskName))
                    {
                        // Both the looked-up task and the running instance returned by Run are
                        // disposed once Run has started the task.
                        task.Run().Dispose();
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to run task: {TaskName}", taskName);
                }
            }
        }

        #region Private methods

        private Task FindTask(TaskService taskService, string taskName, string taskPath)
        {
            try
            {
                using (var folder = taskService.GetFolder(taskPath))
                {
                    // The task must match both the name and the folder path, ignoring case. A
                    // folder lookup that returns null gives null, and the folder is disposed while
                    // the found task goes to the caller.
                    return folder?.Tasks.FirstOrDefault(item => taskName.Equals(item.Name, StringComparison.OrdinalIgnoreCase) &&
                                                taskPath.Equals(item.Folder.Path, StringComparison.OrdinalIgnoreCase)); 
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to find task \"{TaskName}\" in path \"{TaskPath}\"", taskName, taskPath);
            }
            return null;
        }

        private Task OpenTask(TaskService taskService, string taskName, string taskPath)
        {
            // Unlike FindTask, this also logs a missing task, so callers can return false without
            // logging it again.
            var task = FindTask(taskService, taskName, taskPath);
            if (task == default)
            {
                _logger.Error("Task \"{TaskName}\" or its path \"{TaskPath}\" is not found", taskName, taskPath);
            }
            return task;
        }

        private TaskLogonType GetTaskLogonTypeFromXml(string xml)
        {
            // Setting XmlResolver to null keeps LoadXml from resolving external resources.
            var xmlDoc = new XmlDocument { XmlResolver = null }; // Silencing XmlDocument sonar issue https://rules.sonarsource.com/csharp/RSPEC-2755
            xmlDoc.LoadXml(xml);
            var principal = xmlDoc["Task"]?["Principals"]?["Principal"];
            // The null-conditional chain gives null when any element is missing; TryParse then
            // fails and S4U is used. Case is ignored, so "interactivetoken" parses as
            // InteractiveToken.
            if (!Enum.TryParse(principal?["LogonType"]?.InnerText, true, out TaskLogonType type))
            {
                return TaskLogonType.S4U;
            }
            return type;
        }

        private string GetUserFromXml(string xml)
        {
            var xmlDoc = new XmlDocument { XmlResolver = null }; // Silencing XmlDocument sonar issue https://rules.sonarsource.com/csharp/RSPEC-2755
            xmlDoc.LoadXml(xml);
            var principal = xmlDoc["Task"]?["Principals"]?["Principal"];
            // This returns null when any element on the path is missing, and RegisterTask then
            // passes that null user to the scheduler.
            return principal?["UserId"]?.InnerText;
        }

        #endregion
    }
}
