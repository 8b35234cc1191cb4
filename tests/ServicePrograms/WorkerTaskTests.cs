using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks;
using DryIocAttributes;
using Moq;
using Xunit;

namespace Spotlight.Tests.ServicePrograms
{
    /// <summary>
    /// The worker's tasks as its container registers them from the assemblies it loads (its full
    /// container does not build under Mono), against the task names the service side starts it with.
    /// </summary>
    public class WorkerTaskTests
    {
        private static readonly string[] WorkerFiles =
        {
            "ProductLabel.dll", "Service.Core.dll", "Common.Utils.dll", "Common.Communication.dll", "Common.Telemetry.dll",
            "Backends.dll", "Service.Plugin.Antivirus.dll", "Service.Plugin.SystemSpeedup.dll", "Service.Plugin.PrivacyPal.dll",
            "Service.Plugin.SoftwareUpdater.dll", "Service.Database.dll", "Service.Licensing.dll", "DevelopmentKit.Opswat.Oesis.dll",
            "Dalrotia.Spotlight.Service.Worker.exe"
        };

        [Fact]
        public void Every_task_the_service_side_starts_the_worker_with_is_a_task_of_the_worker()
        {
            var tasks = WorkerFiles.Concat(ProductDefinitions.CustomAssemblies)
                .Select(file => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)))
                .SelectMany(ServiceCompositionTests.LoadableClasses)
                .SelectMany(type => type.GetCustomAttributes<ExportExAttribute>(false)
                    .Where(export => export.ContractType == typeof(IWorkerProcessTask))
                    .Select(export => (key: (WorkerTaskId)export.ContractKey, type: type.Name)))
                .ToList();

            // the first argument of the cleaner, the duplicate finder, the startup-helper autorun
            // entry, the scheduler-test startup item and a delayed startup item, read as WorkerRunner reads it
            var started = new[]
            {
                WorkerTaskId.Cleaner, WorkerTaskId.DuplicateFileFinder, WorkerTaskId.TaskOptimizerScheduledStartup,
                WorkerTaskId.SecurityTestScheduledStartup, WorkerTaskId.TaskOptimizerDelayedLaunch
            }.Select(id => Enum.TryParse(id.ToString(), out WorkerTaskId task) ? tasks.Where(t => t.key == task).Select(t => t.type).SingleOrDefault() : null);

            Assert.Equal(new[] { "CleanerTask", "DuplicateFilesScannerTask", "DelayedStartupTask", "SchedulerTestTask", "LaunchAppTask" }, started);
        }

        [Fact]
        public void A_delayed_startup_item_the_scheduler_cannot_start_is_launched_by_the_worker_with_its_arguments()
        {
            // the command line the scheduled startup gives a target the scheduler does not support
            var helper = new Mock<IBootDelayLoadHelper>();
            helper.Setup(h => h.GetCommandLine()).Returns($"\"{ProductDefinitions.ServiceWorkerPath}\" {WorkerTaskId.TaskOptimizerDelayedLaunch} \"C:\\Tools\\a.lnk\" -x");

            Assert.Equal(0, new LaunchAppTask(helper.Object).Run(new string[0]));
            helper.Verify(h => h.StartItem("\"C:\\Tools\\a.lnk\" -x", string.Empty));
        }
    }
}
