/*
 * Wraps one Task Scheduler task in an IScheduledTask. The constructor reads everything from the
 * task once: the name, path and publisher, the single run target and its arguments, and flags for
 * system, supported and current state. Stop, Delay and Enable then edit the definition of the
 * wrapped task. TriggerIsStartupType decides which triggers count as startup triggers. That one
 * rule drives the Delay and Enable edits, the state and support checks, and the delay check in
 * SchedulerBackend.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Microsoft.Win32.TaskScheduler;

namespace Dalrotia.Spotlight.Backends
{
    public class ScheduledTask : IScheduledTask
    {
        /// <summary>
        /// Only Stop, Delay and Enable use this field; the constructor assigns it last, because
        /// every property reader takes the task as a parameter instead of reading this field.
        /// </summary>
        private readonly Task _task;

        /// <summary>
        /// Each property is computed once here, so later calls to Stop, Delay or Enable do not
        /// refresh CurrentState or any other property of this object.
        /// </summary>
        public ScheduledTask(Task task)
        {
            this.Name = task.Name;
            this.Path = task.Path;
            this.Publisher = SchedulerGetPublisher(task);
            this.Description = task.Definition.RegistrationInfo.Description;
            this.TargetFileName = SchedulerGetTargetFile(task);
            this.TargetArgs = SchedulerGetTargetArgs(task);
            this.Definition = task.Definition;
            this.IsSystem = SchedulerGetIsSystem(task);
            this.IsSupported = GetIsSupported(task);
            this.CurrentState = SchedulerGetCurrentState(task);
            this.Xml = task.Xml;
            _task = task;
        }

        public string Name { get; set; }
        public string Path { get; set; }
        public string Publisher { get; set; }
        public string Description { get; set; }
        public string TargetFileName { get; set; }
        public string TargetArgs { get; set; }
        public TaskDefinition Definition { get; set; }
        public bool IsSystem { get; set; }
        public bool IsSupported { get; set; }
        public ScheduledTaskState CurrentState { get; set; }
        public string Xml { get; set; }

        public void Stop()
        {
            if (_task == default)
            {
                return;
            }

            foreach (var trigger in _task.Definition.Triggers)
            {
                // DateTime.Today has no time part, so every trigger's start boundary becomes 00:00
                // of the next day, whatever the current time.
                trigger.StartBoundary = DateTime.Today + TimeSpan.FromDays(1);
            }
            // Stop is called only on an instance that is running; an idle task just keeps the
            // moved start boundaries.
            if (_task.IsActive)
            {
                _task.Stop();
            }
        }

        public void Delay(double minutes)
        {
            if (_task == default)
            {
                return;
            }

            foreach (var trigger in _task.Definition.Triggers)
            {
                if (TriggerIsStartupType(trigger))
                {
                    // The delay only ever grows: a current delay of 2 minutes with minutes = 5
                    // becomes 5, while a current delay of 10 stays 10.
                    if (trigger is ITriggerDelay trgDelay && trgDelay.Delay < TimeSpan.FromMinutes(minutes))
                    {
                        trgDelay.Delay = TimeSpan.FromMinutes(minutes);
                    }
                    // This is set for each startup trigger found, including one without a delay
                    // property, and SchedulerGetCurrentState reports any task with this setting as
                    // Delayed.
                    _task.Definition.Settings.RunOnlyIfIdle = true;
                }
            }
        }
        public void Enable(bool value)
        {
            if (_task == default)
            {
                return;
            }
            // The delay and idle-only changes below reverse what Delay sets, and they run whether
            // value is true or false.
            _task.Definition.Settings.Enabled = value;
            foreach (var trigger in _task.Definition.Triggers)
            {
                if (TriggerIsStartupType(trigger))
                {
                    if (trigger is ITriggerDelay trgDelay)
                    {
                        trgDelay.Delay = TimeSpan.Zero;
                    }
                    _task.Definition.Settings.RunOnlyIfIdle = false;
                }
            }
        }

        /// <summary>
        /// Boot and logon triggers always count. An event trigger counts only when its subscription
        /// contains "User32" and one of the listed EventID texts, matched as plain substrings, so
        /// "User32" plus "EventID=6005" gives true, but "EventID=6005" alone gives false. All other
        /// trigger types return false.
        /// </summary>
        public static bool TriggerIsStartupType(Trigger trigger)
        {
            switch (trigger.TriggerType)
            {
                case TaskTriggerType.Boot:
                case TaskTriggerType.Logon:
                    return true;
                case TaskTriggerType.Event:
                    // Bootup subscription filter.
                    if (trigger is EventTrigger trg &&
                        trg.Subscription.Contains("User32"))
                    {
                        if (trg.Subscription.Contains("EventID=12") || // kernel-general bootup event ID
                            trg.Subscription.Contains("EventID=6005") || // WIN EventLog bootup eventID
                            trg.Subscription.Contains("EventID=6013") // // WIN EventLog bootup eventID
                            )
                        {
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        private static string SchedulerGetPublisher(Task task)
        {
            if (task == default)
            {
                return string.Empty;
            }
            try
            {
                var author = task.Definition.RegistrationInfo?.Author ?? string.Empty;
                // A blank author falls back to the first folder of the path, and any exception
                // while reading gives an empty string.
                return string.IsNullOrWhiteSpace(author) ? SchedulerGetPublisherFromPath(task) : author;
            }
            catch
            {

            }
            return string.Empty;
        }

        private static string SchedulerGetPublisherFromPath(Task task)
        {
            // "\Vendor\Updater" splits into two entries and yields "Vendor", while "\Updater" has
            // one entry and yields an empty string, since a task in the root folder has no
            // publisher folder.
            var folders = task.Path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return folders.Length > 1 ? folders[0] : string.Empty;
        }

        private string SchedulerGetTargetArgs(Task task)
        {
            if (task == default)
            {
                return string.Empty;
            }

            // Two or more execute actions make the target ambiguous, so the result is empty;
            // otherwise the arguments come from the first execute action with a non-blank path, or
            // are empty.
            if (task.Definition.Actions.Count(a => a.ActionType == TaskActionType.Execute) > 1)
            {
                return string.Empty;
            }

            return (task.Definition.Actions.FirstOrDefault(a =>
            {
                return a.ActionType == TaskActionType.Execute && !string.IsNullOrWhiteSpace((a as ExecAction)?.Path);
            }) as ExecAction)?.Arguments ?? string.Empty;
        }

        private string SchedulerGetTargetFile(Task task)
        {
            if (task == default)
            {
                return string.Empty;
            }

            // This is the same single-execute-action rule as SchedulerGetTargetArgs, so the file
            // and its arguments always come from the same action.
            if (task.Definition.Actions.Count(a => a.ActionType == TaskActionType.Execute) > 1)
            {
                return string.Empty;
            }

            var action = (ExecAction)task.Definition.Actions.FirstOrDefault(a =>
            {
                return a is ExecAction aExec && !string.IsNullOrWhiteSpace(aExec.Path);
            });
            if (action == default)
            {
                return string.Empty;
            }

            var file = action.Path ?? string.Empty;
            // Surrounding quotes are stripped before combining, because Path.Combine rejects quote
            // characters as invalid in a path.
            file = file.Trim(new char[] { '"' });
            if (!string.IsNullOrWhiteSpace(action.WorkingDirectory))
            {
                // Path.Combine returns the file unchanged when the file is already rooted, so only
                // relative paths get the directory: "C:\Tools" and "run.exe" give
                // "C:\Tools\run.exe".
                file = System.IO.Path.Combine(action.WorkingDirectory.Trim(new char[] { '"' }), file);
            }

            file = FileUtils.GetFullFileName(file);
            return file;
        }

        private static bool SchedulerGetIsSystem(Task task)
        {
            // The prefix check is case-sensitive.
            return task != default && task.Path.StartsWith(@"\Microsoft\Windows");
        }

        private ScheduledTaskState SchedulerGetCurrentState(Task task)
        {
            // Disabled is decided first. After that, any enabled startup trigger whose type
            // supports a delay, or the idle-only setting, gives Delayed; the trigger's Delay value
            // is not read here.
            if (!IsEnabled(task))
            {
                return ScheduledTaskState.Disabled;
            }

            var isDelayed = false;


            foreach (var trigger in task.Definition.Triggers)
            {
                if (trigger.Enabled && TriggerIsStartupType(trigger) && trigger is ITriggerDelay)
                {
                    isDelayed = true;
                }
            }
            if (isDelayed || task.Definition.Settings.RunOnlyIfIdle)
            {
                return ScheduledTaskState.Delayed;
            }

            return ScheduledTaskState.Enabled;
        }

        private bool IsEnabled(Task task)
        {
            if (task == default)
            {
                return false;
            }

            try
            {
                // Any one of these three signals makes the task count as enabled. The result is
                // false only when all three fail, or when reading them throws.
                if (task.Definition.Settings.Enabled ||
                    task.Definition.Triggers.Any(IsEnabledStartupTrigger()) ||
                    task.State != TaskState.Disabled)
                {
                    return true;
                }
            }
            catch
            {
                // No harm ignoring error.
            }
            return false;
        }

        private static Func<Trigger, bool> IsEnabledStartupTrigger()
        {
            // This returns a predicate so it can be passed straight to Triggers.Any.
            return t => t.Enabled && TriggerIsStartupType(t);
        }

        private bool GetIsSupported(Task task)
        {
            /// <remarks>
            /// !WARNING!
            /// Changing the filter parameters can lead to disabling the entire class App
            /// </remarks>
            return task.Definition.Principal.LogonType != TaskLogonType.Password &&
                                task.Definition.Principal.LogonType != TaskLogonType.InteractiveTokenOrPassword &&
                                task.Definition.Triggers.Any(TriggerIsStartupType);
        }
    }
}
