using System;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Xunit;
using UpdaterProduct = Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts.Product;

namespace Spotlight.Tests.CommonInterface
{
    public class CommonInterfaceTests
    {
        [Fact]
        public void License_IsProOnlyWhileValidAndUnexpired_AndTrialAlsoBySubscriptionSuffix()
        {
            var subscription = License(LicenseType.Subscription, AppType.Bundle, "isec0");
            Assert.True(subscription.IsPro());
            Assert.False(subscription.IsTrial());

            subscription.Expired = true;
            Assert.False(subscription.IsPro());
            Assert.False(License(LicenseType.Subscription, AppType.Bundle, "isec0", licenseId: null).IsPro());
            Assert.False(License(LicenseType.Free, AppType.Bundle, "isec0").IsPro());

            var proTrial = License(LicenseType.Subscription, AppType.Bundle, "isec0");
            proTrial.SubscriptionType = "pro-trial";
            Assert.True(proTrial.IsTrial());
            Assert.True(License(LicenseType.Trial, AppType.Bundle, "isec0").IsTrial());
            Assert.False(((LicenseInformation)null).IsTrial());
        }

        [Fact]
        public void License_ProductChecks_LookUpBundlesAndStandaloneAppsInTheirOwnLists()
        {
            Assert.True(License(LicenseType.Subscription, AppType.Bundle, "aapl0").IsAvPro());
            Assert.False(License(LicenseType.Subscription, AppType.Standalone, "aapl0").IsAvPro());
            Assert.True(License(LicenseType.Subscription, AppType.Standalone, "avoe0").IsAvPro());
            Assert.True(License(LicenseType.Subscription, AppType.Standalone, "vpnwn").IsVpnPro());
            Assert.False(License(LicenseType.Subscription, AppType.Standalone, "isec0").IsIsec());
            Assert.True(License(LicenseType.Subscription, AppType.Bundle, "aps20").IsPrime());

            var fallback = License(LicenseType.Free, AppType.Bundle, "isec0");
            fallback.Key = LicenseInformationExtensions.UnknownFallbackLicenseKey;
            Assert.True(fallback.IsFallbackFree());
            Assert.False(fallback.TryGetCreationDateAsUtc().HasValue());
        }

        [Fact]
        public void UpdaterProducts_GetWorkflowState_ExcludedWinsOverOutdated_AndAStateChangeKeepsThePreviousOne()
        {
            var excluded = ExtendedProduct.FromProduct(new UpdaterProduct { Id = "a", ProductState = ProductState.Outdated, IsExcluded = true });
            var outdated = ExtendedProduct.FromProduct(new UpdaterProduct { Id = "b", ProductState = ProductState.Outdated });
            var upToDate = ExtendedProduct.FromProduct(new UpdaterProduct { Id = "c", ProductState = ProductState.UpToDate });

            Assert.Equal(AppWorkflowState.Excluded, excluded.State);
            Assert.Equal(AppWorkflowState.Outdated, outdated.State);
            Assert.Equal(AppWorkflowState.UpToDate, upToDate.State);

            var updating = ExtendedProduct.FromProduct(outdated, AppWorkflowState.Updating);
            Assert.Equal(AppWorkflowState.Updating, updating.State);
            Assert.Equal(AppWorkflowState.Outdated, updating.PreviousState);
        }

        [Fact]
        public void ProductDictionary_SkipsProductsWithoutId_AndSeesAnUpdatingProduct()
        {
            var dictionary = new ProductDictionary(new[]
            {
                new UpdaterProduct { Id = "a", ProductState = ProductState.Outdated },
                null,
                new UpdaterProduct { Id = new ProductIdentifier(null) }
            });

            Assert.Equal(new ProductIdentifier("a"), Assert.Single(dictionary.Keys));
            Assert.True(dictionary.ContainsKey("a"));
            Assert.False(dictionary.IsAnyUpdating);

            dictionary["a"] = ExtendedProduct.FromProduct(dictionary["a"], AppWorkflowState.Updating);
            Assert.True(dictionary.IsAnyUpdating);
        }

        [Fact]
        public void SchedulerTask_CloneKeepsIdsAndSchedule_AndNamesItsExecutor()
        {
            var schedule = new TaskSchedule { Frequency = TaskFrequency.Weekly, Days = TaskWeekDays.Monday | TaskWeekDays.Friday };
            var task = new SchedulerTask("scan", TaskOrigin.Internal, schedule, Definitions.Executors[TaskExecutor.AvScan]) { Id = 7 };

            var clone = task.Clone();

            Assert.Equal(task.TaskId, clone.TaskId);
            Assert.Equal(7, clone.Id);
            Assert.True(schedule.Equals(clone.Schedule));
            Assert.Equal("AvScan", clone.ExecutorName);

            var unknown = Guid.NewGuid();
            Assert.Equal(unknown.ToString(), new SchedulerTask { ExecutorId = unknown }.ExecutorName);
        }

        [Fact]
        public void WeekDays_WrapPastSaturday_AndExpandFromFlags()
        {
            Assert.Equal(TaskWeekDays.Tuesday, ((DayOfWeek)9).ToTaskWeekDay());
            Assert.Equal(new[] { DayOfWeek.Sunday, DayOfWeek.Monday }, (TaskWeekDays.Monday | TaskWeekDays.Sunday).ToDaysOfWeek());
            Assert.Empty(TaskWeekDays.None.ToDaysOfWeek());
        }

        [Fact]
        public void TimeInterval_ContainsBothEnds_AndRejectsAnEndBeforeTheStart()
        {
            var start = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);
            var interval = new TimeInterval(start, start.AddHours(1));

            Assert.True(interval.Contains(start));
            Assert.True(interval.Contains(start.AddHours(1)));
            Assert.False(interval.Contains(start.AddHours(1).AddTicks(1)));
            Assert.Throws<ArgumentException>(() => new TimeInterval(start, start.AddTicks(-1)));
        }

        private static LicenseInformation License(LicenseType type, AppType appType, string appId, string licenseId = "lic-1")
        {
            return new LicenseInformation
            {
                LicenseId = licenseId,
                Type = type,
                App = new AppInformation { Id = appId, AppType = appType }
            };
        }
    }
}
