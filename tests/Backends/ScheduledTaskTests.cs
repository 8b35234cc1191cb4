using System;
using Dalrotia.Spotlight.Backends;
using Microsoft.Win32.TaskScheduler;
using Xunit;

namespace Spotlight.Tests.Backends
{
    // Task Scheduler's service is Windows-only (TaskService cannot start under Mono); the triggers
    // of a task definition are plain objects, and the rule that decides which ones are startup
    // triggers (what Delay, Enable, IsSupported and the delay state rest on) runs here.
    public class ScheduledTaskTests
    {
        [Fact]
        public void BootAndLogonTriggers_AreStartupTriggers_TimeTriggersAreNot()
        {
            Assert.True(ScheduledTask.TriggerIsStartupType(new BootTrigger { Delay = TimeSpan.FromMinutes(2) }));
            Assert.True(ScheduledTask.TriggerIsStartupType(new LogonTrigger()));
            Assert.False(ScheduledTask.TriggerIsStartupType(new DailyTrigger()));
            Assert.False(ScheduledTask.TriggerIsStartupType(new IdleTrigger()));
        }

        [Fact]
        public void EventTrigger_IsStartupTrigger_OnlyForUser32BootupEvents()
        {
            Assert.True(ScheduledTask.TriggerIsStartupType(new EventTrigger("System", "User32", 6005)));
            Assert.True(ScheduledTask.TriggerIsStartupType(new EventTrigger("System", "User32", 12)));
            Assert.False(ScheduledTask.TriggerIsStartupType(new EventTrigger("System", "User32", 1074)));
            Assert.False(ScheduledTask.TriggerIsStartupType(new EventTrigger("System", "EventLog", 6005)));
        }
    }
}
