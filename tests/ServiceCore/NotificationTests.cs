using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Notifications.Config;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Core.Timer;
using Moq;
using Xunit;

namespace Spotlight.Tests.ServiceCore
{
    // The in-product message scheduler: a message waits its schedule's time since the last one was
    // closed, and a message of a higher schedule takes the place of a lower one already shown.
    public class NotificationTests
    {
        private readonly GlobalSettings _settings = new GlobalSettings(new StagingTests.Storage());
        private readonly Dictionary<string, Configuration> _configurations = new Dictionary<string, Configuration>();
        private readonly FakeTimer _timer = new FakeTimer();
        private readonly List<string> _events = new List<string>();
        private readonly Scheduler _scheduler;

        public NotificationTests()
        {
            var configurationProvider = new Mock<IConfigurationProvider>();
            configurationProvider.Setup(p => p.GetConfiguration(It.IsAny<Trigger>())).Returns((Trigger t) => _configurations[t.Name]);
            _scheduler = CreateScheduler(configurationProvider.Object);
        }

        [Fact]
        public void BuilderConfiguredTriggers_SessionMessageSuppressesTheShownMarketingMessage_AndANewMarketingMessageReplacesAWaitingOne()
        {
            var marketingCriteria = Mock.Of<IMarketingTriggerCriteria>(c => c.Evaluate());
            var criteriaFactory = new Mock<IFactory<Trigger, IMarketingTriggerCriteria>>();
            criteriaFactory.Setup(f => f.Create(It.IsAny<Trigger>())).Returns(marketingCriteria);
            var scheduler = CreateScheduler(new ConfigurationProvider(new CampaignProvider(new ISpecificCampaignProvider[0]), _settings,
                new ConfigurationBuilderFactory(criteriaFactory.Object, Mock.Of<IOnlyTrialLicenseCriteria>(c => c.Evaluate()))));
            var amsi = new InProductMessage(Trigger.Create("amsi_detection"));

            scheduler.Add(new InProductMessage(Trigger.Create("spotlight_weekly_marketing_message")));
            scheduler.Add(amsi);
            scheduler.Add(new InProductMessage(Trigger.Create("trial_marketing_message")));
            scheduler.Add(new InProductMessage(Trigger.Create("spotlight_weekly_marketing_message")));
            scheduler.RemoveShown(amsi);

            Assert.Equal(new[]
            {
                "ready spotlight_weekly_marketing_message Low", "suppressed spotlight_weekly_marketing_message", "ready amsi_detection High",
                "skipped trial_marketing_message Replaced", "ready spotlight_weekly_marketing_message Low"
            }, _events);
        }

        [Fact]
        public void Message_IsReadyOnlyOnceItsWaitSinceTheLastCloseIsOver()
        {
            _settings.Write(SettingsSections.Scheduler, "LastNotificationCloseTime", DateTime.Now - TimeSpan.FromMinutes(10));
            var message = Add("scan_done", ScheduleType.Moderate);
            Add("switched_off", ScheduleType.Moderate, enabled: false);

            Assert.Equal(new[] { "skipped switched_off Disabled" }, _events);
            Assert.InRange(_timer.Interval, TimeSpan.FromMinutes(19), TimeSpan.FromMinutes(20));

            _settings.Write(SettingsSections.Scheduler, "LastNotificationCloseTime", DateTime.Now - TimeSpan.FromMinutes(31));
            _timer.Elapse();
            Assert.Equal("ready scan_done Low", _events[1]);

            _scheduler.RemoveShown(message);
            Assert.InRange(_settings.Read(SettingsSections.Scheduler, "LastNotificationCloseTime", DateTime.MinValue),
                DateTime.Now - TimeSpan.FromMinutes(1), DateTime.Now);
        }

        [Fact]
        public void HigherSchedule_SuppressesTheReadyMessage_ButALowerOneWaits()
        {
            Add("tip", ScheduleType.Moderate);
            Add("update_ready", ScheduleType.Product);
            Add("weekly_offer", ScheduleType.ModerateLow);

            Assert.Equal(new[] { "ready tip Low", "suppressed tip", "ready update_ready High" }, _events);
        }

        private Scheduler CreateScheduler(IConfigurationProvider configurationProvider)
        {
            var installationDate = new Mock<ISpotlightInstallationDate>();
            installationDate.Setup(d => d.ElapsedTime).Returns(Maybe.Some(TimeSpan.FromDays(100)));

            var scheduler = new Scheduler(configurationProvider, _settings, _timer, new Mock<IEventTracker>().Object,
                installationDate.Object, new NotificationInserterFactory(), new FakeTimer());
            scheduler.Ready += (s, e) => _events.Add($"ready {e.Message.Trigger.Name} {e.Message.Priority}");
            scheduler.Suppressed += (s, e) => _events.Add($"suppressed {e.Message.Trigger.Name}");
            scheduler.Skipped += (s, e) => _events.Add($"skipped {e.Message.Trigger.Name} {e.SkipReason}");
            return scheduler;
        }

        private InProductMessage Add(string trigger, ScheduleType scheduleType, bool enabled = true)
        {
            _configurations[trigger] = new Configuration(scheduleType, enabled ? EnableCriteria.AlwaysEnabled : EnableCriteria.AlwaysDisabled);
            var message = new InProductMessage(Trigger.Create(trigger, new Dictionary<string, string>()));
            _scheduler.Add(message);
            return message;
        }
    }
}
