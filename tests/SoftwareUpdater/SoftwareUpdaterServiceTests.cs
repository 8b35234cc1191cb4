extern alias swu;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.OpswatSdk;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater.OpswatSdk;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using swu::Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software;
using DryIoc;
using DryIoc.MefAttributedModel;
using Microsoft.Win32;
using Moq;
using Xunit;
using ScanFinishedEventArgs = swu::Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.ScanFinishedEventArgs;

namespace Spotlight.Tests.SoftwareUpdater
{
    /// <summary>
    /// The service side of the software updater composed from the plug-in's exports; the worker that runs
    /// the SDK is played by the test at the end of its pipe (IOpswatSdkServiceClient).
    /// </summary>
    public class SoftwareUpdaterServiceTests
    {
        private readonly Worker _worker = new Worker();
        private readonly HashSet<LicenseFeature> _features = new HashSet<LicenseFeature> { LicenseFeature.SoftwareUpdater, LicenseFeature.UpdateSoftware, LicenseFeature.AutoUpdate };
        private readonly Mock<ILicenseFeatureProvider> _licence = new Mock<ILicenseFeatureProvider>();
        private readonly Mock<IScheduler> _scheduler = new Mock<IScheduler>();
        private readonly Dictionary<string, object> _registry = new Dictionary<string, object>();
        private readonly IContainer _container;

        public SoftwareUpdaterServiceTests()
        {
            _licence.Setup(l => l.HasFeature(It.IsAny<LicenseFeature>())).Returns((LicenseFeature f) => _features.Contains(f));
            var registry = new Mock<IRegistry>();
            registry.Setup(r => r.GetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<bool>()))
                .Returns((string key, string name, object fallback, bool wow) => _registry.TryGetValue(name, out var value) ? value : fallback);
            registry.Setup(r => r.SetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<RegistryValueKind>(), It.IsAny<bool>()))
                .Callback((string key, string name, object value, RegistryValueKind kind, bool wow) => _registry[name] = value).Returns(true);
            var settingsFactory = new Mock<ISettingsFactory>();
            settingsFactory.Setup(f => f.GetCurrentActiveUser()).Returns(Maybe<Dalrotia.Spotlight.Common.Utils.Settings.ISettings>.None);

            _container = new Container(Rules.Default.WithMefRules()).WithMultipleSameContractNamesSupport();
            _container.RegisterExports(typeof(ISwuSpotlightClient).Assembly, typeof(ProductDefinitions).Assembly);
            _container.RegisterInstance<IOpswatSdkServiceClient>(_worker, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance<IGlobalSettings>(new GlobalSettings(new ServiceCore.StagingTests.Storage()), ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(_licence.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(_scheduler.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(registry.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(settingsFactory.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(new Mock<IEventTracker>().Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            _container.RegisterInstance(new Mock<IHostCommunicationService>().Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);

            _worker.ScanResult = new ScanResult
            {
                StateCode = ResultStateCode.Success,
                FinishedTimeStamp = DateTimeOffset.UtcNow,
                FoundProducts = new[]
                {
                    Product("3039", "Mozilla Firefox", ProductState.UpdateAvailable),
                    Product("7007", "Notepad++", ProductState.UpdateAvailable),
                    Product("1001", "7-Zip", ProductState.UpToDate),
                    Product("5005", "VLC media player", ProductState.UpdateAvailable),
                    Product("1103-2024-05 Feature pack-2024-05-14", "2024-05 Feature pack", ProductState.UpdateAvailable, optional: true)
                }.ToDictionary(p => p.Id)
            };
        }

        [Fact]
        public async Task ASmartScanReportsTheOutdatedAppsTheWorkerFound_LeavingOutExcludedAndOptionalOnes()
        {
            var host = _container.Resolve<ISoftwareUpdaterServiceHost>();
            host.ExcludeProducts(new SoftwareUpdaterExcludeProductArgs { Products = new List<CachedProduct> { new CachedProduct { Id = "5005", Name = "VLC media player" } } });
            var scanner = _container.Resolve<IIssueScannerResolver>();
            var finished = new TaskCompletionSource<Dalrotia.Spotlight.Common.Interface.Issues.ScanFinishedEventArgs>();
            scanner.ScanFinished += (s, e) => finished.TrySetResult(e);

            scanner.StartScan(1, CancellationToken.None, ScanContext.Background);

            var result = await Within(finished.Task);
            Assert.Equal(OperationResult.Success, result.OperationResult);
            Assert.Equal(2ul, result.Findings.Single(f => f.IssueType == IssueType.OutdatedSoftware).Value);
            var issues = scanner.GetDetails(IssueType.OutdatedSoftware).Cast<OutdatedSoftwareIssueDetail>().OrderBy(i => i.Id).ToList();
            Assert.Equal(new[] { "3039", "7007" }, issues.Select(i => i.Id));
            Assert.Equal(("120.0", "125.0", UpdateSeverity.Important, State.Detected),
                (issues[0].CurrentVersion, issues[0].NewVersion, issues[0].UpdateSeverity, issues[0].State));
            Assert.Equal(new[] { "VLC media player" }, host.GetExcludedProducts().Products.Select(p => p.Name));
            Assert.Equal(new[] { "scan" }, _worker.Requests);
        }

        [Fact]
        public async Task AScanRequestedWithinADayOfTheLastScan_ReturnsItsProductsAsAFinishedScan()
        {
            var facade = _container.Resolve<ISoftwareUpdaterFacade>();
            facade.StartScan(OperationSource.User);
            await Within(Next<ScanFinishedEventArgs>(h => facade.ScanFinished += h));

            var result = await Within(_container.Resolve<swu::Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver.IScanRunner>()
                .ScanAsync(TimeSpan.FromMinutes(1)));

            Assert.Equal(ScanState.Finished, result.State);
            Assert.Equal(5, result.Products.Count);
            Assert.Equal(new[] { "scan" }, _worker.Requests);
        }

        [Fact]
        public async Task AfterAScheduledScanTheOutdatedAppsAreUpdatedOneAfterAnother_WhenAutoUpdateIsOnAndLicensed()
        {
            _container.Resolve<ISoftwareUpdaterServiceHost>().ExcludeProducts(new SoftwareUpdaterExcludeProductArgs { Products = new List<CachedProduct> { new CachedProduct { Id = "5005" } } });
            var autoUpdate = _container.Resolve<IAutoUpdateStateController>();
            autoUpdate.SetState(new AutoUpdateState { IsEnabled = true }, SettingChangeSource.Settings);
            var executor = _container.ResolveMany<ISchedulerExecutor>().Single(e => e.ExecutorId == Definitions.Executors[TaskExecutor.SwuScan]);
            var facade = _container.Resolve<ISoftwareUpdaterFacade>();
            var states = new List<Dictionary<ProductIdentifier, AppWorkflowState>>();
            facade.UpdateStateChanged += (s, e) => { lock (states) states.Add(e); };
            var scanned = Next<ScanFinishedEventArgs>(h => facade.ScanFinished += h);

            Assert.True(executor.CanExecute(ExecuteMode.Scheduled, null));
            Assert.True(executor.Execute(ExecuteMode.Scheduled, null));
            var products = (await Within(scanned)).Products;

            Assert.Equal(AppWorkflowState.Excluded, products["5005"].State);
            await _worker.Asked("3039");
            Assert.Equal(new[] { "scan", "3039" }, _worker.Requests);
            var updated = Next<UpdateFinishedEventArgs>(h => facade.UpdateFinished += h);
            _worker.Finish("3039", ResultStateCode.Success);
            Assert.True((await Within(updated)).Succeeded);
            await _worker.Asked("7007");
            Assert.Equal(new[] { "scan", "3039", "7007" }, _worker.Requests);
            // The excluded app and the optional patch were not queued.
            var queue = _container.Resolve<IUpdateStateProvider>().GetCurrentState();
            Assert.Equal(("7007", 0), (queue.Updating.ValueOrDefault().Id, queue.Queued.Count));
            lock (states)
            {
                Assert.Contains(states, s => s.TryGetValue("3039", out var state) && state == AppWorkflowState.UpToDate);
            }

            autoUpdate.SetState(new AutoUpdateState { IsEnabled = false }, SettingChangeSource.Settings);
            Assert.False(executor.CanExecute(ExecuteMode.Scheduled, null));
        }

        [Fact]
        public void AutoUpdateFollowsTheLicence_ButAUsersChoiceToTurnItOffStays()
        {
            var autoUpdate = _container.Resolve<IAutoUpdateStateController>();
            _features.Remove(LicenseFeature.AutoUpdate);
            autoUpdate.SetState(new AutoUpdateState { IsEnabled = true }, SettingChangeSource.Settings);
            Assert.False(autoUpdate.GetState().IsEnabled);

            _features.Add(LicenseFeature.AutoUpdate);
            autoUpdate.SetState(new AutoUpdateState { IsEnabled = true }, SettingChangeSource.Settings);
            Assert.True(autoUpdate.GetState().IsEnabled);
            LicenceChanged(LicenseFeature.AutoUpdate, false);
            Assert.False(autoUpdate.GetState().IsEnabled);
            LicenceChanged(LicenseFeature.AutoUpdate, true);
            Assert.True(autoUpdate.GetState().IsEnabled);

            autoUpdate.SetState(new AutoUpdateState { IsEnabled = false }, SettingChangeSource.Settings);
            LicenceChanged(LicenseFeature.AutoUpdate, false);
            LicenceChanged(LicenseFeature.AutoUpdate, true);
            Assert.False(autoUpdate.GetState().IsEnabled);
        }

        [Fact]
        public async Task AnUpdateTheWorkerRefusesFails_OneThatWaitsForARestartIsScheduledForTheNextStart_WithoutTheLicenceNoneIsQueued()
        {
            var facade = _container.Resolve<ISoftwareUpdaterFacade>();
            facade.StartScan(OperationSource.User);
            await Within(Next<ScanFinishedEventArgs>(h => facade.ScanFinished += h));

            _worker.AcceptUpdates = false;
            var refused = Next<UpdateFinishedEventArgs>(h => facade.UpdateFinished += h);
            facade.EnqueueUpdate(new ProductIdentifier[] { "3039" }, OperationSource.User);
            Assert.False((await Within(refused)).Succeeded);

            _worker.AcceptUpdates = true;
            var states = Next<Dictionary<ProductIdentifier, AppWorkflowState>>(h => facade.UpdateStateChanged += h, s => s.ContainsKey("7007") && s["7007"] == AppWorkflowState.RestartRequired);
            facade.EnqueueUpdate(new ProductIdentifier[] { "7007" }, OperationSource.User);
            await _worker.Asked("7007");
            _worker.Finish("7007", ResultStateCode.NotOk, restartRequired: true);
            await Within(states);
            _scheduler.Verify(s => s.AddTask(It.Is<SchedulerTask>(t =>
                t.ExecutorId == Definitions.Executors[TaskExecutor.SwuUpdate] && t.ExecutorArguments == "7007" && t.Schedule.Frequency == TaskFrequency.OnDemand)));
            Assert.Contains("7007", (string)_registry["UpdateOnRebootApps"]);

            _features.Remove(LicenseFeature.SoftwareUpdater);
            facade.EnqueueUpdate(new ProductIdentifier[] { "1001" }, OperationSource.User);
            Assert.DoesNotContain("1001", _worker.Requests);
        }

        [Fact]
        public async Task AnUpdateTheWorkerAcceptsIsReportedAsTheLastUpdateAttempt()
        {
            var facade = _container.Resolve<ISoftwareUpdaterFacade>();
            // What the host sends on to the software updater page, whose "last update attempt" follows it.
            var attempt = Next<UpdateAttempt>(h => facade.LastUpdateAttemptChanged += h);
            var before = DateTimeOffset.UtcNow;

            facade.EnqueueUpdate(new ProductIdentifier[] { "3039" }, OperationSource.User);

            var timeStamp = (await Within(attempt)).TimeStamp;
            Assert.InRange(timeStamp, before, DateTimeOffset.UtcNow);
            // and what the page reads when it opens (the settings keep whole seconds)
            Assert.Equal(timeStamp.ToUnixTimeSeconds(), facade.GetLastUpdateAttempt().ValueOrThrow("no attempt read back").TimeStamp.ToUnixTimeSeconds());
        }

        private void LicenceChanged(LicenseFeature feature, bool present)
        {
            if (present)
            {
                _features.Add(feature);
            }
            else
            {
                _features.Remove(feature);
            }

            _licence.Raise(l => l.Updated += null, EventArgs.Empty);
        }

        private static Product Product(string id, string name, ProductState state, bool optional = false) => new Product
        {
            Id = id, Name = name, ProductState = state, IsOptional = optional, ProductUpdateSeverity = ProductUpdateSeverity.High,
            ProductVersion = new ProductVersion { DisplayVersion = "120.0" }, AvailableProductVersion = new ProductVersion { DisplayVersion = "125.0" }
        };

        private static Task<T> Next<T>(Action<EventHandler<T>> subscribe, Func<T, bool> matches = null)
        {
            var next = new TaskCompletionSource<T>();
            subscribe((s, e) =>
            {
                if (matches == null || matches(e))
                {
                    next.TrySetResult(e);
                }
            });
            return next.Task;
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(30))));
            return await task;
        }

        /// <summary>
        /// The worker at the other end of the pipe: takes the requests, and reports a scan with the result
        /// the test gives, or an update finished as the test says, through its status events.
        /// </summary>
        private sealed class Worker : IOpswatSdkServiceClient
        {
            private readonly List<string> _requests = new List<string>();
            private readonly SemaphoreSlim _asked = new SemaphoreSlim(0);

            public event EventHandler<StatusChangedArgs> StatusChanged;
            public event EventHandler<LastUpdateAttemptChangedArgs> LastUpdateAttemptTimestampChanged;

            public ScanResult ScanResult { get; set; }
            public bool Scanned { get; private set; }
            public bool AcceptUpdates { get; set; } = true;

            public List<string> Requests
            {
                get
                {
                    lock (_requests) return _requests.ToList();
                }
            }

            public DefaultResponse InitiateScan(InitiateScanArgs args)
            {
                Record("scan");
                // Reported a moment later, as the worker's scan runs on after the request is answered.
                Task.Delay(200).ContinueWith(_ =>
                {
                    Raise(Status.Scanning(new ScanProgress { Value = 0 }));
                    Scanned = true;
                    Raise(Status.ScanFinished(ScanResult));
                    Raise(Status.Idle());
                });
                return new DefaultResponse { Response = EResponse.Ok };
            }

            public DefaultResponse InitiateUpdate(InitiateUpdateArgs args)
            {
                if (!AcceptUpdates)
                {
                    return new DefaultResponse { Response = EResponse.XException };
                }

                Record(args.ProductId.Id);
                Raise(Status.Updating(new UpdateProgress { Product = args.ProductId, Value = 0 }));
                return new DefaultResponse { Response = EResponse.Ok };
            }

            public ScanResultResponse GetLastScanResult() =>
                new ScanResultResponse { Response = EResponse.Ok, Result = Scanned ? ScanResult : Maybe<ScanResult>.None };

            public OpswatSdkStatusResponse GetStatus() => new OpswatSdkStatusResponse { Response = EResponse.Ok, Status = Status.Idle() };

            public void Finish(string product, ResultStateCode code, bool restartRequired = false)
            {
                Raise(Status.UpdateFinished(new UpdateResult { Product = product, StateCode = code, RestartRequired = restartRequired }));
                Raise(Status.Idle());
            }

            public async Task Asked(string request)
            {
                while (!Requests.Contains(request))
                {
                    Assert.True(await _asked.WaitAsync(TimeSpan.FromSeconds(30)), $"the worker was not asked for {request}");
                }
            }

            private void Record(string request)
            {
                lock (_requests) _requests.Add(request);
                _asked.Release();
            }

            private void Raise(Status status) => StatusChanged?.Invoke(this, new StatusChangedArgs { Status = status });
        }
    }
}
