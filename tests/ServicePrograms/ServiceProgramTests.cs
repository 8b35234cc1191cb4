extern alias service;
extern alias worker;

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using service::Dalrotia.Spotlight.Service;
using Dalrotia.Spotlight.Service.Core.Devices;
using Dalrotia.Spotlight.Service.Core.Setup;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using worker::Dalrotia.Spotlight.Service.Worker;
using worker::Dalrotia.Spotlight.Service.Worker.Tasks;
using DryIoc;
using Moq;
using Serilog.Core;
using Xunit;

namespace Spotlight.Tests.ServicePrograms
{
    /// <summary>
    /// The service's and the worker's command lines, and the worker's install and uninstall tasks.
    /// </summary>
    public class ServiceProgramTests
    {
        [Fact]
        public void The_service_runs_in_a_console_only_when_asked_and_knows_its_install_actions_by_slash_and_name()
        {
            var getRunMode = typeof(ServiceRunner).GetMethod("GetRunMode", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Equal("Console", getRunMode.Invoke(null, new object[] { new[] { "console" } }).ToString());
            Assert.Equal("Console", getRunMode.Invoke(null, new object[] { new[] { "/Console" } }).ToString());
            Assert.Equal("Service", getRunMode.Invoke(null, new object[] { new[] { "debug" } }).ToString());
            Assert.Equal("Service", getRunMode.Invoke(null, new object[] { new string[0] }).ToString());

            var helper = new ServiceHelper(Logger.None);
            Assert.Equal(ServiceAction.Install, helper.ParseMode("/INSTALL"));
            Assert.Equal(ServiceAction.DisableRecoveryOptions, helper.ParseMode("/disablerecoveryoptions"));
            Assert.Equal(ServiceAction.Unsupported, helper.ParseMode("install"));
            Assert.Equal(ServiceAction.Unsupported, helper.ParseMode("console"));
            // an argument that is no install action leaves the service to start
            Assert.False(helper.RunServiceAction(ServiceAction.Unsupported));
        }

        [Fact]
        public void A_stop_while_the_plug_ins_are_still_starting_stops_the_pipe_host_and_the_components()
        {
            var pipeHost = new Mock<IConnectionServiceHost>();
            var components = new Mock<IStartStoppableManager>();
            components.Setup(m => m.StartAllAsync(It.IsAny<CancellationToken>())).Returns<CancellationToken>(token => Task.Delay(Timeout.Infinite, token));
            components.Setup(m => m.StopAllAsync()).Returns(Task.CompletedTask);

            using (var host = new ServiceHost(pipeHost.Object, components.Object, new IStartupMigration[0]))
            {
                host.StartServices();
                host.StopServices();
            }

            pipeHost.Verify(p => p.Stop());
            components.Verify(m => m.StopAllAsync());
        }

        [Fact]
        public void The_worker_needs_a_task_it_knows_and_its_umh_task_comes_from_a_container_of_its_own()
        {
            using (var runner = new WorkerRunner())
            {
                Assert.Equal(-3, runner.Run(new string[0]));
                Assert.Equal(-4, runner.Run(new[] { "NoSuchTask" }));
            }

            using (var container = new WorkerContainerFactory(Logger.None).CreateContainer(WorkerTaskId.WriteUmh))
            {
                Assert.IsType<WriteUmhTask>(container.Resolve<IWorkerProcessTask>(WorkerTaskId.WriteUmh));
                Assert.False(container.IsRegistered<IWorkerProcessTask>(WorkerTaskId.CrashCollection));
            }
        }

        [Fact]
        public void The_install_event_is_stored_for_the_service_only_from_its_four_arguments()
        {
            var now = new DateTime(2025, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            var stored = new List<InstallTelemetryData>();
            var storage = new Mock<IInstallEventStorage>();
            storage.Setup(s => s.Store(It.IsAny<InstallTelemetryData>())).Callback<InstallTelemetryData>(stored.Add);
            var task = new SendInstallEventTask(storage.Object, Mock.Of<IClock>(c => c.UtcNow == now));

            Assert.Equal(0, task.Run(new[] { "1", "0", "2", "-7" }));
            var data = Assert.Single(stored);
            Assert.True(data.Silent);
            Assert.False(data.Update);
            Assert.Equal(2, data.Type);
            Assert.Equal(-7, data.ErrorCode);
            Assert.Equal(now, data.Timestamp);

            Assert.Equal(1, task.Run(new[] { "1", "0", "2" }));
            Assert.Equal(1, task.Run(new[] { "1", "0", "x", "0" }));
            Assert.Single(stored);
        }

        [Fact]
        public void Before_uninstall_the_early_services_start_by_priority_then_the_event_goes_out_and_the_device_is_unregistered()
        {
            var steps = new List<string>();
            IEarlyStartService Early(int priority)
            {
                var service = new Mock<IEarlyStartService>();
                service.Setup(s => s.Priority).Returns(priority);
                service.Setup(s => s.Start()).Callback(() => steps.Add("start " + priority));
                return service.Object;
            }

            var telemetry = new Mock<ISetupTelemetry>();
            telemetry.Setup(t => t.SendUninstallEvent(It.IsAny<UninstallTelemetryData>()))
                .Callback<UninstallTelemetryData>(d => steps.Add($"event {d.Silent} {d.Type} {d.ErrorCode}"));
            var registrar = new Mock<IDeviceRegistrar>();
            registrar.Setup(r => r.UnregisterDeviceAsync()).Returns(() =>
            {
                steps.Add("unregister");
                return Task.CompletedTask;
            });
            var task = new BeforeUninstallTask(telemetry.Object, registrar.Object, new TaskRunner(),
                new LazyEnumerable<IEarlyStartService>(new[] { Early(10), Early(100) }));

            Assert.Equal(0, task.Run(new[] { "0", "1", "3" }));
            Assert.Equal(new[] { "start 100", "start 10", "event False 1 3", "unregister" }, steps);

            steps.Clear();
            Assert.Equal(0, task.Run(new[] { "0" }));
            Assert.Equal(new[] { "start 100", "start 10", "unregister" }, steps);
        }
    }
}
