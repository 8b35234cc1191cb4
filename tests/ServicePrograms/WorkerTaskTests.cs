extern alias worker;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Backends;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Service.Core;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks;
using DryIoc;
using DryIoc.MefAttributedModel;
using DryIocAttributes;
using Moq;
using Serilog.Core;
using worker::Dalrotia.Spotlight.Service.Worker;
using Xunit;

namespace Spotlight.Tests.ServicePrograms
{
    /// <summary>
    /// The worker's tasks as its container registers and resolves them from the assemblies it loads,
    /// against the task names the service side starts it with, and its in-process cleaner.
    /// </summary>
    public class WorkerTaskTests
    {
        /// <summary>
        /// The files the worker's full container loads: the list in WorkerContainerFactory (its string constants), the
        /// worker itself and the product label's custom assemblies.
        /// </summary>
        private static IEnumerable<Assembly> WorkerAssemblies()
        {
            var factory = typeof(WorkerContainerFactory);
            return factory.GetNestedTypes(BindingFlags.NonPublic).Append(factory)
                .SelectMany(type => type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(method => method.GetMethodBody()?.GetILAsByteArray() ?? new byte[0])
                // ldstr and the token of a user string
                .SelectMany(il => Enumerable.Range(0, Math.Max(0, il.Length - 4)).Where(i => il[i] == 0x72 && il[i + 4] == 0x70)
                    .Select(i => factory.Module.ResolveString(BitConverter.ToInt32(il, i + 1))))
                .Where(text => text.EndsWith(".dll"))
                .Append("Dalrotia.Spotlight.Service.Worker.exe")
                .Concat(ProductDefinitions.CustomAssemblies)
                .Select(file => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)));
        }

        /// <summary>
        /// The worker's full container as WorkerContainerFactory builds it. Mono lacks the event-log record type
        /// (System.Diagnostics.Eventing.Reader) that Common.Utils's event-log entries carry, which stops the worker's type filter:
        /// the filter is applied to the types that load here (WPF types do not).
        /// </summary>
        internal static IContainer WorkerContainer()
        {
            var allowed = typeof(WorkerContainerFactory).GetMethod("IsWorkerAllowedType", BindingFlags.Static | BindingFlags.NonPublic);
            return new ContainerFactory(Logger.None).CreateContainer(c =>
            {
                c.Register<IHostCommunicationService, HostCommunicationService>(Reuse.Transient, setup: Setup.With(trackDisposableTransient: true));
                c.Register<IConnectionServiceHost, HostConnectionService>(Reuse.Singleton);
                c.Register<IProcessAccess, ProcessAccess>();
                c.RegisterInstance(typeof(ITranslationManager), TranslationManager.ServiceInstance);
                c.RegisterInstance(typeof(ITranslator), TranslationManager.ServiceInstance);
                c.RegisterExports(WorkerAssemblies()
                    .SelectMany(ServiceCompositionTests.LoadedTypes)
                    .Where(type =>
                    {
                        try { return (bool)allowed.Invoke(null, new object[] { type }); }
                        catch (TargetInvocationException e) when (e.InnerException is TypeLoadException) { return false; }
                    }));
            });
        }

        [Fact]
        public void Every_task_the_service_side_starts_the_worker_with_is_a_task_of_the_worker()
        {
            var tasks = WorkerAssemblies()
                .SelectMany(ServiceCompositionTests.LoadableClasses)
                .SelectMany(type => type.GetCustomAttributes<ExportExAttribute>(false)
                    .Where(export => export.ContractType == typeof(IWorkerProcessTask))
                    .Select(export => (key: (WorkerTaskId)export.ContractKey, type: type.Name)))
                .ToList();

            // the first argument of the cleaner, the duplicate finder, the startup-helper autorun entry, the scheduler-test
            // startup item, a delayed startup item, the cookie scanner and resolver and the service relaunch, read as WorkerRunner reads it
            var started = new[]
            {
                WorkerTaskId.Cleaner.ToString(), nameof(WorkerTaskId.DuplicateFileFinder), nameof(WorkerTaskId.TaskOptimizerScheduledStartup),
                nameof(WorkerTaskId.SecurityTestScheduledStartup), nameof(WorkerTaskId.TaskOptimizerDelayedLaunch), "CookiesScanner", "CookiesResolver", "RelaunchSecurityApp"
            }.Select(name => Enum.TryParse(name, out WorkerTaskId task) ? tasks.Where(t => t.key == task).Select(t => t.type).SingleOrDefault() : null);

            Assert.Equal(new[] { "CleanerTask", "DuplicateFilesScannerTask", "DelayedStartupTask", "SchedulerTestTask", "LaunchAppTask",
                "CookiesScannerTask", "CookiesResolverTask", "RestartSpotlightServiceTask" }, started);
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

        [Fact]
        public void The_worker_cleaner_removes_the_checked_junk_of_the_scan_a_free_licence_within_its_limit()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string Create(string name)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, name)));
                File.WriteAllText(Path.Combine(dir, name), "junk");
                return Path.Combine(dir, name);
            }

            var file = Create("a.tmp");
            var folder = Path.GetDirectoryName(Create(Path.Combine("cache", "b.tmp")));
            var unchecked1 = Create("c.tmp");
            var db = new Mock<IDatabaseService>();
            db.Setup(d => d.GetCollection<ResultItemsCollectionInfo>(DatabaseHelper.CollectionsListTableName)).Returns(new List<ResultItemsCollectionInfo>
            {
                new ResultItemsCollectionInfo { Name = "TEMP", ItemType = ResultItemType.File },
                new ResultItemsCollectionInfo { Name = "LOGS", ItemType = ResultItemType.File, Checked = false }
            });
            db.Setup(d => d.GetCollection<FileResultItem>("TEMP")).Returns(() => new List<FileResultItem>
            {
                new FileResultItem { FullFileName = file, Size = 40, ItemsCount = 1, Checked = true },
                new FileResultItem { FullFileName = folder, Size = 60, ItemsCount = 2, Checked = true },
                new FileResultItem { FullFileName = unchecked1, Size = 4, ItemsCount = 1 }
            });
            db.Setup(d => d.GetCollection<FileResultItem>("LOGS")).Returns(() => new List<FileResultItem>
            {
                new FileResultItem { FullFileName = unchecked1, Size = 4, ItemsCount = 1, Checked = true }
            });
            var cleaner = new ResultItemsCleanerService(Mock.Of<IDatabaseProvider>(p => p.GetDatabase(DatabaseType.Junk, false) == db.Object),
                new FileSystemBackend(), new JunkLimiter(), new TaskRunner());
            string finished = null;
            cleaner.NewState += (sender, e) => finished = e.Status == EResponse.Finished
                ? $"{e.CheckedRepairItems}|{e.CheckedRepairSize}|{e.TotalRepairedItems}|{e.TotalRepairedSize}" : null;
            var task = new CleanerTask(cleaner);

            // free: a tenth of the checked size (10 bytes), the first item crossing it still removed
            Assert.Equal(0, task.Run(new[] { "7", "1", "false" }));
            Assert.Equal("3|100|1|40", finished);
            Assert.True(Directory.Exists(folder));
            Assert.Equal(0, task.Run(new[] { "7", "1", "True" }));
            Assert.Equal("3|100|3|100", finished);
            Assert.False(Directory.Exists(folder));
            Assert.True(File.Exists(unchecked1));
            Assert.Equal(2, task.Run(new[] { "7", "1" }));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Every_task_resolves_with_its_dependencies_from_the_container_the_worker_builds_for_it()
        {
            // WriteUmh has a container of its own (ServiceProgramTests)
            var container = WorkerContainer();

            var failures = new List<string>();
            // Optimizer keys the service's optimizer scanner, no worker task; the crash collector and the service control
            // manager events read the event log through System.Diagnostics.Eventing.Reader, which Mono lacks
            var excluded = new[] { WorkerTaskId.WriteUmh, WorkerTaskId.Optimizer, WorkerTaskId.CrashCollection, WorkerTaskId.HandleServiceControlManagerEvent };
            foreach (var task in Enum.GetValues(typeof(WorkerTaskId)).Cast<WorkerTaskId>().Distinct().Except(excluded))
            {
                try
                {
                    container.Resolve<IWorkerProcessTask>(task);
                }
                catch (Exception e)
                {
                    failures.Add($"{task}: {e.Message}");
                }
            }

            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
        }
    }
}
