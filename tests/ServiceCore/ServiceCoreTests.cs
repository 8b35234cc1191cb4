using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Core.Services.Scanner;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Core.Timer;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using DryIoc;
using DryIoc.MefAttributedModel;
using Moq;
using Xunit;
using Registry = Dalrotia.Spotlight.Common.Utils.Settings.Registry;

namespace Spotlight.Tests.ServiceCore
{
    /// <summary>
    /// Service.Core as the service composes it (RegisterExports over its assembly and Common.Utils),
    /// with the machine boundaries replaced: settings under a test key of the (Mono) registry, the
    /// pipe, the clock, the scheduler's timer, the UI launcher and the telemetry sink.
    /// </summary>
    public sealed partial class ServiceCoreTests : IDisposable
    {
        private readonly string _settingsKey = @"HKEY_CURRENT_USER\Software\SpotlightTests\" + Guid.NewGuid().ToString("N");
        // No Windows session under Mono: the registry is not redirected to a session user's hive.
        private readonly Registry _registry = new Registry(Mock.Of<IImpersonate>());
        private readonly IContainer _container;
        private readonly GlobalSettings _settings;

        public ServiceCoreTests()
        {
            _container = new Container(Rules.Default.WithMefRules()).WithMultipleSameContractNamesSupport();
            _container.RegisterInstance(_container);
            _container.RegisterExports(typeof(SmartScanner).Assembly, typeof(TaskRunner).Assembly);

            _settings = new GlobalSettings(new DirectAccessRegistryStorage(_registry, _settingsKey));
            _container.RegisterInstance<IGlobalSettings>(_settings);
            _container.RegisterInstance<IReadOnlyGlobalSettings>(_settings);
            _container.RegisterInstance(Mock.Of<IEventTracker>());
            _container.RegisterInstance(Mock.Of<ILicenseProvider>(l => l.GetMainLicense() == new Dalrotia.Acp.Resources.ConnectClient.LicenseInformation()));
            _container.RegisterInstance(Mock.Of<IUserModeHelperBackend>());
        }

        public void Dispose()
        {
            _container.Dispose();
            _registry.DeleteKey(null, _settingsKey);
        }

        [Fact]
        public void SmartScan_RunsTheScannersTheContainerHandsIt_AndCountsTheirFindings()
        {
            _container.RegisterInstance<IIssueScannerResolver>(new FakeScanner(IssueType.JunkFiles, 12), IfAlreadyRegistered.AppendNotKeyed);
            _container.RegisterInstance<IIssueScannerResolver>(new FakeScanner(IssueType.BrowserCookies, 3), IfAlreadyRegistered.AppendNotKeyed);
            var scanner = _container.Resolve<ISmartScanner>();
            ScanFinishedEventArgs finished = null;
            scanner.ScanFinished += (sender, args) => finished = args;

            scanner.StartScan(1, new[] { IssueType.JunkFiles, IssueType.BrowserCookies, IssueType.BrokenPermissions }, ScanContext.UserInitiated, ExecutionMode.Parallel);

            Assert.Equal(OperationResult.Succeeded, finished.OperationResult);
            Assert.Equal(12UL, finished.Findings.Single(f => f.IssueType == IssueType.JunkFiles).Value);
            Assert.Equal(3UL, finished.Findings.Single(f => f.IssueType == IssueType.BrowserCookies).Value);
            // A requested type that no scanner reported is shown as clean.
            Assert.Equal(0UL, finished.Findings.Single(f => f.IssueType == IssueType.BrokenPermissions).Value);
            Assert.True(scanner.HasScanResults);
        }

        [Fact]
        public void SmartScan_ReportsTheWorstResultOfItsScanners_WithTheirErrors()
        {
            _container.RegisterInstance<IIssueScannerResolver>(new FakeScanner(IssueType.JunkFiles, 12), IfAlreadyRegistered.AppendNotKeyed);
            _container.RegisterInstance<IIssueScannerResolver>(new FakeScanner(IssueType.BrowserCookies, 0, OperationResult.Failed, "cookie store locked"), IfAlreadyRegistered.AppendNotKeyed);
            var scanner = _container.Resolve<ISmartScanner>();
            ScanFinishedEventArgs finished = null;
            scanner.ScanFinished += (sender, args) => finished = args;

            scanner.StartScan(1, new[] { IssueType.JunkFiles, IssueType.BrowserCookies }, ScanContext.UserInitiated, ExecutionMode.Sequential);

            Assert.Equal(OperationResult.Failed, finished.OperationResult);
            Assert.Equal(new[] { "cookie store locked" }, finished.ErrorMessages);
            Assert.Equal(12UL, finished.Findings.Single(f => f.IssueType == IssueType.JunkFiles).Value);
        }

        [Fact]
        public void SmartResolve_InParallel_Finishes_WhenNoScannerCoversARequestedType()
        {
            _container.RegisterInstance<IIssueScannerResolver>(new FakeScanner(IssueType.JunkFiles, 12), IfAlreadyRegistered.AppendNotKeyed);
            var scanner = _container.Resolve<ISmartScanner>();
            var types = new[] { IssueType.JunkFiles, IssueType.BrokenPermissions };
            ResolveFinishedEventArgs finished = null;
            scanner.ResolveFinished += (sender, args) => finished = args;

            scanner.StartScan(1, types, ScanContext.UserInitiated, ExecutionMode.Parallel);
            scanner.StartResolve(1, types, new IIssueDetail[0], ExecutionMode.Parallel);

            Assert.Equal(OperationResult.Succeeded, finished?.OperationResult);
        }

        [Fact]
        public void ScheduledSmartScan_FiresWhenDue_AndNotBefore()
        {
            var scheduled = ComposeScheduledScan(out var clock, out var timer, out var launcher);
            var scheduler = scheduled.Scheduler;
            var due = clock.UtcNow.AddHours(1);
            scheduler.AddTask(MonthlyScanTask(due));
            ((IStartable)scheduler).Start();

            timer.Elapse();
            Assert.Equal(0, launcher.HiddenScans);

            clock.UtcNow = due.AddMinutes(1);
            timer.Elapse();
            Assert.Equal(1, launcher.HiddenScans);
            // The next run moved on by a month, so the following tick runs nothing.
            Assert.True(scheduler.GetTask(ScanTaskId).NextRun > due.AddDays(27));
            timer.Elapse();
            Assert.Equal(1, launcher.HiddenScans);
        }

        [Fact]
        public void ScheduledTask_WithoutCatchUp_MissedLongAgo_WaitsForItsNextRun()
        {
            var scheduled = ComposeScheduledScan(out var clock, out var timer, out var launcher);
            var due = clock.UtcNow.AddHours(1);
            var task = MonthlyScanTask(due);
            task.Schedule.CatchMissed = false;
            scheduled.Scheduler.AddTask(task);
            ((IStartable)scheduled.Scheduler).Start();

            // The machine slept through the run time.
            clock.UtcNow = due.AddHours(2);
            timer.Elapse();
            Assert.Equal(0, launcher.HiddenScans);
            var next = scheduled.Scheduler.GetTask(ScanTaskId).NextRun;
            Assert.True(next > due.AddDays(27));

            clock.UtcNow = next.AddMinutes(1);
            timer.Elapse();
            Assert.Equal(1, launcher.HiddenScans);
        }

        [Fact]
        public void ScheduledSmartScan_TheUserSwitchedOff_DoesNotRunWhenDue()
        {
            var scheduled = ComposeScheduledScan(out var clock, out var timer, out var launcher);
            var due = clock.UtcNow.AddHours(1);
            scheduled.Scheduler.AddTask(MonthlyScanTask(due));
            ((IStartable)scheduled.Scheduler).Start();

            // The schedule service stores the user's choice; the executor must honour it.
            scheduled.ScheduleService.SetSchedule(new SmartScanSchedulerSetScheduleArgs { Enabled = false });
            clock.UtcNow = due.AddMinutes(1);
            timer.Elapse();

            Assert.Equal(0, launcher.HiddenScans);
        }

        [Fact]
        public void SettingChange_ReachesTheServiceSubscribersAndTheUi_AndIsStored()
        {
            var pipe = new Mock<IHostCommunicationService>();
            _container.RegisterInstance(pipe.Object);
            var settingsService = _container.Resolve<ISettingsServiceHost>();
            var changes = new List<SettingsChangedArgs>();
            settingsService.SettingsChanged += (sender, args) => changes.Add(args);
            var change = new SetSettingArgs<NotificationLevel> { SettingsProviderKey = "Notifications", Name = "NotificationLevel", Value = NotificationLevel.Alert };

            Assert.Equal(EResponse.OK, settingsService.SetSetting(change).Response);

            var changed = Assert.Single(changes);
            Assert.Equal("Notifications", changed.SettingsProviderKey);
            Assert.Equal(new[] { "NotificationLevel" }, changed.Names);
            pipe.Verify(p => p.SendEvent(typeof(ISettingsServiceClient), "SettingsChanged", changed), Times.Once);
            Assert.Equal(NotificationLevel.Alert, settingsService.GetSetting<NotificationLevel>(new GetSettingArgs { SettingsProviderKey = "Notifications", Name = "NotificationLevel" }).Value);
            Assert.Equal(NotificationLevel.Alert, _settings.Read(SettingsSections.Notifications, "NotificationLevel", NotificationLevel.All));

            // Setting the value it already has changes nothing and tells nobody.
            Assert.Equal(EResponse.OK, settingsService.SetSetting(change).Response);
            Assert.Single(changes);
        }

        [Fact]
        public void SettingChange_ForAProviderNobodyExports_IsRefusedWithoutTellingAnyone()
        {
            _container.RegisterInstance(Mock.Of<IHostCommunicationService>());
            var settingsService = _container.Resolve<ISettingsServiceHost>();
            var changes = 0;
            settingsService.SettingsChanged += (sender, args) => changes++;

            var response = settingsService.SetSetting(new SetSettingArgs<int> { SettingsProviderKey = "Nobody", Name = "Anything", Value = 1 });

            Assert.Equal(EResponse.NOK, response.Response);
            Assert.Equal(0, changes);
        }

        private static readonly Guid ScanTaskId = new Guid("A2A7C80C-D3FF-47AF-8F66-B42A52AC8B74");

        private static SchedulerTask MonthlyScanTask(DateTime firstRunUtc) =>
            new SchedulerTask(ScanTaskId, TaskOrigin.Spotlight,
                new TaskSchedule { Frequency = TaskFrequency.Monthly, Time = firstRunUtc.TimeOfDay, DayOfMonth = firstRunUtc.Day, CatchMissed = true },
                Definitions.Executors[TaskExecutor.ScheduledSmartScan], null, TaskPermissions.None, firstRunUtc);

        private (IScheduler Scheduler, ISmartScanSchedulerServiceHost ScheduleService) ComposeScheduledScan(
            out FakeClock clock, out FakeTimer timer, out FakeUiLauncher launcher)
        {
            clock = new FakeClock { UtcNow = new DateTime(2024, 3, 10, 8, 0, 0, DateTimeKind.Utc) };
            timer = new FakeTimer();
            launcher = new FakeUiLauncher();
            _container.RegisterInstance<IClock>(clock);
            _container.RegisterInstance<ISleepResistantTimer>(timer);
            _container.RegisterInstance<IUiLauncher>(launcher);
            _container.RegisterInstance<ISchedulerTaskStorage>(new MemoryTaskStorage());
            _container.RegisterInstance(Mock.Of<ISchedulerDefaultTasks>());
            _container.RegisterInstance(Mock.Of<ISystemIdleDetector>());
            _container.RegisterInstance(Mock.Of<IRebootStateHelper>());
            _container.RegisterInstance(Mock.Of<IRunningApplicationDetector>());
            _container.RegisterInstance(Mock.Of<ISmartScannerServiceHost>());
            _container.RegisterInstance(Mock.Of<IHostCommunicationService>());
            _container.RegisterInstance(Mock.Of<IReadOnlyProductFeatureSet>(f => f.Contains("SmartScanScheduler") == true));
            _container.RegisterInstance(Mock.Of<ILicenseServiceBase>());
            // The scheduler is handed only the executor that runs the scheduled smart scan.
            _container.RegisterDelegate<ISchedulerExecutor>(r => new ScheduledSmartScanExecutor(r.Resolve<IRunningApplicationDetector>(),
                    r.Resolve<IReadOnlyProductFeatureSet>(), r.Resolve<IReadOnlyGlobalSettings>(), r.Resolve<IScheduledSmartScan>()),
                Reuse.Singleton, IfAlreadyRegistered.Replace);

            return (_container.Resolve<IScheduler>(), _container.Resolve<ISmartScanSchedulerServiceHost>());
        }

        private sealed class FakeScanner : IIssueScannerResolver
        {
            private readonly IssueType _issueType;
            private readonly ulong _count;
            private readonly OperationResult _result;
            private readonly string[] _errors;

            public FakeScanner(IssueType issueType, ulong count, OperationResult result = OperationResult.Succeeded, params string[] errors)
            {
                _issueType = issueType;
                _count = count;
                _result = result;
                _errors = errors;
            }

            public IEnumerable<IssueType> SupportedIssueTypes => new[] { _issueType };

            public event EventHandler<ProgressEventArgs> ScanProgressChanged;
            public event EventHandler<ScanFinishedEventArgs> ScanFinished;
            public event EventHandler<ProgressEventArgs> ResolveProgressChanged;
            public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

            public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
            {
                var findings = _count > 0 ? new[] { new Finding(_issueType, _count, Severity.Warning) } : new Finding[0];
                ScanFinished?.Invoke(this, new ScanFinishedEventArgs(_result, findings, null, _errors));
            }

            public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude) => ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(_result, new Finding[0], new Finding[0]));

            public IEnumerable<IIssueDetail> GetDetails(IssueType issueType) => Enumerable.Empty<IIssueDetail>();

            public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType) => Enumerable.Empty<IIssueDetail>();

            public bool ResolveEvenIfNothingWasReportedDueToLicense() => false;
        }

        private sealed class FakeUiLauncher : IUiLauncher
        {
            public int HiddenScans { get; private set; }
            public bool StartHiddenSmartScan() { HiddenScans++; return true; }
            public void StartMainUi() { }
            public void ShowFirewallWelcomePage() { }
            public void StartSecurityTab() { }
            public void StartInstallAntivirus() { }
            public void StartUserRegistrationFlow() { }
            public void StartSmartScan() { }
            public void StartInbox() { }
            public void ShowVpnPage() { }
            public void ShowAppStorePage() { }
            public void ShowMainUiOverlayAlert(string messageId) { }
            public bool TryOpenUrl(Uri url) => true;
            public void ShowSecureBrowserPage() { }
            public void ActivateMainUi() { }
        }

        private sealed class MemoryTaskStorage : List<SchedulerTask>, ISchedulerTaskStorage
        {
            public Dalrotia.Functional.Maybe<SchedulerTask> this[Guid taskId] => this.FirstOrDefault(t => t.TaskId == taskId);
            public bool Contains(Guid taskId) => this.Any(t => t.TaskId == taskId);
            public void TryAdd(SchedulerTask task) => Add(task);
            public void TryUpdate(SchedulerTask task) { Remove(task.TaskId); Add(task); }
            public bool Remove(Guid taskId) => RemoveAll(t => t.TaskId == taskId) > 0;
            public void Save() { }
        }
    }
}
