using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Ncp;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.MtsSync;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry;
using Microsoft.Win32;
using Moq;
using Newtonsoft.Json;
using Xunit;

namespace Spotlight.Tests.NcpPlugin
{
    public class NcpPluginTests
    {
        private DateTime _now = new DateTime(2026, 3, 2, 10, 0, 0, DateTimeKind.Utc);
        private readonly Mock<IClock> _clock = new Mock<IClock>();
        private readonly Mock<INcpCommunicator> _engine = new Mock<INcpCommunicator>();

        public NcpPluginTests()
        {
            _clock.Setup(c => c.UtcNow).Returns(() => _now);
        }

        [Fact]
        public void ACampaignMessageIsShownWhereItsRecordSays_AndItsCategoryIsThenHeldBackForItsLimit()
        {
            var settings = new GlobalSettings(new ServiceCore.StagingTests.Storage());
            settings.Write(SettingsSections.Ncp, "EventBasedMessageLimitSec.promo", 4 * 3600);
            var features = new Mock<IReadOnlyProductFeatureSet>();
            features.Setup(f => f.Contains(nameof(Features.NcpEventBasedMessagingEnabled))).Returns(true);
            var registry = new Dictionary<string, string>();
            var registryMock = new Mock<IRegistry>();
            registryMock.Setup(r => r.GetStringValue(It.IsAny<string>(), It.IsAny<string>(), null, false))
                .Returns((string key, string name, string d, bool w) => registry.TryGetValue(name, out var v) ? v : null);
            registryMock.Setup(r => r.SetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), RegistryValueKind.String, false))
                .Callback((string key, string name, object value, RegistryValueKind kind, bool w) => registry[name] = (string)value).Returns(true);
            var telemetry = new Mock<INcpTelemetryForwarder>();
            var limiter = new EventBasedMessageLimiter(registryMock.Object, _clock.Object, telemetry.Object, new EventBasedMessagingFeature(features.Object, settings));
            var ui = new Mock<IUiLauncher>();
            var properties = new Mock<INcpTelemetryPropertyProvider>();
            properties.Setup(p => p.GetBaseProperties(It.IsAny<string>())).Returns((string id) => new Dictionary<string, string> { ["MtsMessageId"] = id });
            var alerts = new AlertHandler(properties.Object);
            var raised = new List<Trigger>();
            alerts.NotificationReceived += (s, e) => raised.Add(e.Trigger);
            _engine.Setup(e => e.SendCommand<MCRecordData>(It.Is<GetMCRecordMessage>(m => m.NCPMessageId == "overlay-1")))
                .Returns(new MessageBase<MCRecordData> { Result = true, Payload = new MCRecordData { MessageSubject = "MainUiOverlay" } });
            var handler = new DisplayNotificationMessageHandler(new MessageSessionHost(), new ContextProvider(_engine.Object), new IFilter[] { limiter },
                new IDisplayNotificationHandler[] { new MainUiOverlayHandler(ui.Object, new Mock<IRunningApplicationDetector>().Object), alerts }, new IPostProcessor[] { limiter });
            DisplayNotificationMessage Message(string id) => new DisplayNotificationMessage { MtsMessageID = id, IsEventBasedMessage = true, EventName = "smart_scan", MessageCategory = "promo" };

            Assert.True(handler.Handle(Message("overlay-1")).Result);
            ui.Verify(u => u.ShowMainUiOverlayAlert("overlay-1"));
            Assert.Empty(raised);

            _now = _now.AddHours(1);
            Assert.False(handler.Handle(Message("alert-2")).Result);
            telemetry.Verify(t => t.Suppress("alert-2", DisplayContext.Alert, It.IsAny<IEnumerable<(string, string)>>()));
            Assert.Empty(raised);

            _now = _now.AddHours(3);
            Assert.True(handler.Handle(Message("alert-2")).Result);
            var trigger = Assert.Single(raised);
            Assert.Equal("ncp", trigger.Name);
            Assert.Equal("alert-2", trigger.Parameters["MtsMessageId"]);
            Assert.Equal("smart_scan", trigger.Parameters["EventName"]);
            Assert.Equal(_now.ToString("O"), registry["promo"]);
        }

        [Fact]
        public void TasksTheHostSchedulesComeBackToTheEngineAsTheTasksItRuns()
        {
            var tasks = new Dictionary<Guid, SchedulerTask>();
            var scheduler = new Mock<IScheduler>();
            scheduler.Setup(s => s.ContainsTask(It.IsAny<Guid>())).Returns((Guid id) => tasks.ContainsKey(id));
            scheduler.Setup(s => s.AddTask(It.IsAny<SchedulerTask>())).Callback((SchedulerTask t) => tasks[t.TaskId] = t).Returns(true);
            scheduler.Setup(s => s.UpdateTask(It.IsAny<SchedulerTask>())).Callback((SchedulerTask t) => tasks[t.TaskId] = t).Returns(true);
            var ncpTasks = new NcpTaskScheduler(scheduler.Object, _clock.Object);
            var ncp = new Mock<INcpFeature>();
            ncp.Setup(f => f.IsEnabled()).Returns(true);
            var sent = new List<ScheduleTaskData>();
            _engine.Setup(e => e.SendCommand<Nil>(It.IsAny<ExecuteTaskMessage>()))
                .Callback((MessageBase m) => sent.Add(((ExecuteTaskMessage)m).ScheduleTaskData)).Returns(new MessageBase<Nil> { Result = true });
            var executor = new NcpExecutor(_engine.Object, ncp.Object);

            var due = _now.AddMinutes(30);
            new ScheduleTaskMessageHandler(ncpTasks).Handle(new ScheduleTaskMessage
            {
                IsEnabled = true, DueTime = due, ScheduleTaskData = new ScheduleTaskData { Type = ScheduleTaskData.ScheduleType.AlertDisplay, Payload = "{\"next\":1}" }
            });
            ncpTasks.ScheduleAll();

            var alert = tasks[Guid.Parse("7F40B112-DB16-4A7E-8044-C396F83DC36C")];
            Assert.Equal(due, alert.NextRun);
            Assert.Equal(TaskFrequency.Daily, alert.Schedule.Frequency);
            foreach (var task in tasks.Values.Where(t => t.ExecutorId == Definitions.Executors[TaskExecutor.Ncp]))
            {
                Assert.True(executor.Execute(ExecuteMode.Scheduled, task.ExecutorArguments));
            }

            var engineTasks = new[] { ScheduleTaskData.ScheduleType.AlertDisplay, ScheduleTaskData.ScheduleType.MessageSync, ScheduleTaskData.ScheduleType.Purge, ScheduleTaskData.ScheduleType.NcpTelemetry, ScheduleTaskData.ScheduleType.StatsRun };
            Assert.Equal(engineTasks.Select(t => (int)t), sent.Select(d => (int)d.Type).OrderBy(t => t));
            Assert.Equal("{\"next\":1}", sent.Single(d => d.Type == ScheduleTaskData.ScheduleType.AlertDisplay).Payload);
            Assert.Contains(tasks.Values, t => t.ExecutorId == Definitions.Executors[TaskExecutor.NcpStartup]);
        }

        [Fact]
        public void FailedMessageSyncsAreRetriedAfterDoublingDelays_UntilTheCapOrASuccess()
        {
            var syncTask = new SchedulerTask { TaskId = Guid.Parse("B9657C65-8D92-4D16-89C9-A6A44AE7D425") };
            var scheduler = new Mock<IScheduler>();
            scheduler.Setup(s => s.GetTask(syncTask.TaskId)).Returns(() => syncTask);
            scheduler.Setup(s => s.UpdateTask(It.IsAny<SchedulerTask>())).Callback((SchedulerTask t) => syncTask = t).Returns(true);
            var outcomes = new MtsSyncOutcomeMessageHandler(new[] { new RetryHandler(new NcpTaskScheduler(scheduler.Object, _clock.Object), _clock.Object) });
            var delays = new List<double>();
            void Sync(bool ok)
            {
                var before = syncTask.NextRun;
                outcomes.Handle(new MtsSyncOutcomeMessage { IsSuccessful = ok });
                delays.Add(syncTask.NextRun == before ? 0 : (syncTask.NextRun - _now).TotalMinutes);
            }

            for (var i = 0; i < 8; i++)
            {
                Sync(false);
            }
            Sync(true);
            Sync(false);

            Assert.Equal(new double[] { 2, 4, 8, 16, 32, 64, 128, 0, 0, 2 }, delays);
        }

        [Fact]
        public void TheLicenceSentToTheEngineWarnsOnlyInTheRenewalWindow()
        {
            var converter = new LicenseConverter(new LicensePropertyExtractor(_clock.Object));
            LicenseInformation Licence(LicenseType type, string subscriptionType, int days) => new LicenseInformation
            {
                LicenseId = "L1", Type = type, SubscriptionType = subscriptionType, Subscription = "12", ExpirationDate = _now.AddDays(days).AddHours(1)
            };

            var yearly = converter.Convert(Licence(LicenseType.Subscription, "yearly", 20));
            Assert.True(yearly.IsWarning);
            Assert.Equal(20, yearly.RemainingDays);
            Assert.Equal(12, yearly.Subscription);
            Assert.False(converter.Convert(Licence(LicenseType.Subscription, "yearly", 40)).IsWarning);
            Assert.True(converter.Convert(Licence(LicenseType.Subscription, "yearly", -60)).IsWarning);
            Assert.False(converter.Convert(Licence(LicenseType.Subscription, "yearly", -62)).IsWarning);
            Assert.False(converter.Convert(Licence(LicenseType.Subscription, "monthly", 10)).IsWarning);
            Assert.True(converter.Convert(Licence(LicenseType.Subscription, "monthly", 2)).IsWarning);
            Assert.False(converter.Convert(Licence(LicenseType.Subscription, "pro-trial", 2)).IsWarning);
        }
    }
}
