extern alias swu;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Icons;
using Dalrotia.Spotlight.Common.Utils.Networking;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetProductInfo;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetVersion;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetAgentState;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.InstallMissingPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetLatestInstaller;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetProductPatchLevel;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetProductVulnerability;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetRemediations;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.InstallFromFiles;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.LoadPatchDatabase;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.OpswatInterface;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using swu::Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient;
using swu::Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;
using DryIoc;
using DryIoc.MefAttributedModel;
using Microsoft.Win32;
using Moq;
using Xunit;

namespace Spotlight.Tests.SoftwareUpdater
{
    /// <summary>
    /// The worker side of the software updater (the OPSWAT coordinator, its scanner and updater) composed
    /// from the plug-in's and the SDK kit's exports, over an SDK that answers from the inventory and the
    /// catalogue each test makes.
    /// </summary>
    public class OpswatWorkerTests
    {
        private const int Firefox = 3039, SevenZip = 1001, OwnProduct = 2002, NotInDatabase = 4004, WindowsUpdate = 1103;

        private readonly Catalogue _sdk = new Catalogue();
        private readonly Dictionary<string, object> _registry = new Dictionary<string, object>();
        private readonly GlobalSettings _settings = new GlobalSettings(new ServiceCore.StagingTests.Storage());
        private readonly Mock<IFileSystemBackend> _fileSystem = new Mock<IFileSystemBackend>();
        private readonly Mock<IWindowsInfo> _windows = new Mock<IWindowsInfo>();
        private bool _online = true;

        public OpswatWorkerTests()
        {
            _sdk.Product(Firefox, "Mozilla Firefox", "Mozilla", version: "120.0", latest: "125.0", severity: "critical", installers: 2);
            _sdk.Product(SevenZip, "7-Zip", "Igor Pavlov", version: "23.01", latest: "23.01", installers: 1);
            _sdk.Product(OwnProduct, "Dalrotia Spotlight", "Dalrotia", version: "2.0", latest: "3.0", installers: 1);
            _sdk.Product(NotInDatabase, "Legacy Tool", "Tools Inc", version: "1.0", latest: "2.0", installers: 1, inDatabase: false);
            _sdk.Product(WindowsUpdate, "Windows Update Agent", "Microsoft", version: "10.0", latest: "10.0", installers: 0, patchManagement: true);
            _sdk.MissingPatches = new[]
            {
                new MissingPatch { Title = "2024-05 Cumulative Update", Date = "2024-05-14", Vendor = "Microsoft", Severity = "important", RebootRequired = true },
                new MissingPatch { Title = "Optional driver", Date = "2024-05-01", Vendor = "Microsoft", Severity = "low", Category = PatchCategory.OPTIONAL }
            };
            _windows.Setup(w => w.Uptime).Returns(TimeSpan.FromHours(2));
            _fileSystem.Setup(f => f.CreateTemporaryDirectory()).Returns("/tmp/swu-download");
            _fileSystem.Setup(f => f.DeleteDirectory("/tmp/swu-download")).Returns(true);
        }

        [Fact]
        public async Task AScanFindsTheOutdatedSoftwareOfTheInventoryThatTheCatalogueCanUpdate()
        {
            var result = await Scan(Coordinator());

            Assert.Equal(ResultStateCode.Success, result.StateCode);
            var firefox = result.FoundProducts[new ProductIdentifier("3039")];
            Assert.Equal(ProductState.UpdateAvailable, firefox.ProductState);
            Assert.Equal("120.0", firefox.ProductVersion.DisplayVersion);
            Assert.Equal("125.0", firefox.AvailableProductVersion.DisplayVersion);
            Assert.Equal(ProductUpdateSeverity.Critical, firefox.ProductUpdateSeverity);
            Assert.Equal(new Uri("https://vendor.example/3039"), firefox.ManualUpdateUrl);
            Assert.Equal(ProductState.UpToDate, result.FoundProducts[new ProductIdentifier("1001")].ProductState);
            // The Windows Update agent stands for its missing patches; the optional one is left out.
            var patch = Assert.Single(result.FoundProducts.Values, p => p.Name == "2024-05 Cumulative Update");
            Assert.Equal("1103-2024-05 Cumulative Update-2024-05-14", patch.Id.Id);
            Assert.Equal(ProductUpdateSeverity.High, patch.ProductUpdateSeverity);
            Assert.Equal(3, result.FoundProducts.Count);
            // The product's own software and what the patch database does not know are not updated.
            Assert.Equal(new[] { "2002", "4004" }, result.UnsupportedProducts.Keys.Select(k => k.Id).OrderBy(k => k));
            Assert.False(result.RestartRequired);
        }

        [Fact]
        public async Task AProductWaitingForARestartToFinishItsUpdateCountsAsUpToDate_UntilTheMachineHasRestarted()
        {
            var coordinator = Coordinator();
            await Scan(coordinator);
            Container.Resolve<IUpdateOnRebootCache>().Put(new ProductIdentifier("3039"));

            var waiting = await Scan(coordinator);
            Assert.Equal(ProductState.UpToDate, waiting.FoundProducts[new ProductIdentifier("3039")].ProductState);
            Assert.True(waiting.RestartRequired);

            _windows.Setup(w => w.Uptime).Returns(TimeSpan.FromMinutes(1));
            var restarted = await Scan(coordinator);
            Assert.Equal(ProductState.UpdateAvailable, restarted.FoundProducts[new ProductIdentifier("3039")].ProductState);
            Assert.False(restarted.RestartRequired);
        }

        [Fact]
        public async Task OneOperationRunsAtATime_AndWithoutInternetTheScanFailsWithoutAskingTheSdk()
        {
            var coordinator = Coordinator();
            _sdk.Gate.Reset();
            var finished = Finished(coordinator);
            Assert.True(coordinator.InitiateScan(TimeSpan.Zero));
            Assert.False(coordinator.InitiateUpdate(new ProductIdentifier("3039")));
            Assert.False(coordinator.InitiateScan(TimeSpan.Zero));
            _sdk.Gate.Set();
            Assert.Equal(ResultStateCode.Success, (await finished).ScanResult.StateCode);

            _online = false;
            _sdk.Calls.Clear();
            var result = await Scan(coordinator);

            Assert.Equal(ResultStateCode.Error, result.StateCode);
            Assert.Equal((int)ReturnCode.InternetConnectionIsNotAvailable, result.Error.Code);
            Assert.Empty(_sdk.Calls);
            // The failed scan leaves the last good result in place.
            Assert.Equal(3, coordinator.GetLastScanResult().ValueOrDefault().FoundProducts.Count);
        }

        [Fact]
        public async Task AnUpdateDownloadsEachLatestInstallerIntoATemporaryFolderAndRunsIt_TheFirefoxPolicyIsClearedOnce()
        {
            _registry[@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Mozilla\Firefox\DisableAppUpdate"] = 1;
            _sdk.RestartAfterInstall = true;

            var result = await Update(Coordinator(), "3039");

            Assert.Equal(ResultStateCode.Success, result.StateCode);
            Assert.True(result.RestartRequired);
            var downloads = _sdk.Calls.OfType<Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetLatestInstaller.Input>()
                .Where(i => i.DownloadPath != null).ToList();
            Assert.All(downloads, i => Assert.Equal(("/tmp/swu-download", 1), (i.DownloadPath, i.DownloadFlags)));
            Assert.Equal(new[] { "/tmp/swu-download/3039-0", "/tmp/swu-download/3039-1" },
                _sdk.Calls.OfType<Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.InstallFromFiles.Input>().Select(i => i.Path));
            Assert.Empty(_registry);
            Assert.True(_settings.Read(SettingsSections.FirefoxAutoUpdateScope, "FirefoxAutoUpdateResetPerformed", false));
            _fileSystem.Verify(f => f.DeleteDirectory("/tmp/swu-download"));
        }

        [Fact]
        public async Task UpdateFailures_AnInstallerInUseAsksForARestart_OwnSoftwareAndUnknownIdsAreRefused_APatchIsInstalledThroughTheAgent()
        {
            var coordinator = Coordinator();
            _sdk.InstallError = ReturnCode.ERR_INST_PATCH_OR_SETUP_IN_USE;
            var inUse = await Update(coordinator, "3039");
            Assert.Equal(ResultStateCode.Error, inUse.StateCode);
            Assert.True(inUse.RestartRequired);
            Assert.Equal((int)ReturnCode.ERR_INST_PATCH_OR_SETUP_IN_USE, inUse.Error.Errors.Single().Code);

            _sdk.InstallError = ReturnCode.GENERIC_FAILURE;
            var failed = await Update(coordinator, "3039");
            Assert.False(failed.RestartRequired);
            Assert.Equal("Installation failed", failed.Error.Message);

            Assert.Equal("Invalid product identifier", (await Update(coordinator, "2002")).Error.Message);
            Assert.Equal("Invalid product identifier", (await Update(coordinator, "firefox")).Error.Message);

            var patch = await Update(coordinator, "1103-2024-05 Cumulative Update-2024-05-14");
            Assert.Equal(ResultStateCode.Success, patch.StateCode);
            Assert.True(patch.RestartRequired);
            var installed = _sdk.Calls.OfType<Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.InstallMissingPatches.Input>().Single();
            Assert.Equal((WindowsUpdate, "2024-05 Cumulative Update"), (installed.Signature, installed.Patches.Single().Title));
        }

        private IContainer Container { get; set; }

        private IOpswatCoordinator Coordinator()
        {
            var container = new Container(Rules.Default.WithMefRules()).WithMultipleSameContractNamesSupport();
            container.RegisterExports(typeof(IOpswatCoordinator).Assembly, typeof(IOpswatCore).Assembly, typeof(ProductDefinitions).Assembly);
            var connection = new Mock<IInternetConnectionMonitor>();
            connection.Setup(c => c.IsConnectedToInternet).Returns(() => Maybe.Some(_online));
            var registry = new Mock<IRegistry>();
            registry.Setup(r => r.GetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<bool>()))
                .Returns((string key, string name, object fallback, bool wow) => _registry.TryGetValue($@"{key}\{name}", out var value) ? value : fallback);
            registry.Setup(r => r.SetValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<RegistryValueKind>(), It.IsAny<bool>()))
                .Callback((string key, string name, object value, RegistryValueKind kind, bool wow) => _registry[$@"{key}\{name}"] = value).Returns(true);
            registry.Setup(r => r.DeleteValue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()))
                .Returns((string key, string name, bool wow) => _registry.Remove($@"{key}\{name}"));
            container.RegisterInstance<IOpswatSdkApi>(_sdk);
            container.RegisterInstance(connection.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            container.RegisterInstance(registry.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            container.RegisterInstance<IGlobalSettings>(_settings, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            container.RegisterInstance(_fileSystem.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            container.RegisterInstance(_windows.Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            container.RegisterInstance(new Mock<IIconExtractor>().Object, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            Container = container;
            return container.Resolve<IOpswatCoordinator>();
        }

        private static async Task<ScanResult> Scan(IOpswatCoordinator coordinator)
        {
            var finished = Finished(coordinator);
            Assert.True(coordinator.InitiateScan(TimeSpan.FromMinutes(1)));
            return (await finished).ScanResult;
        }

        private static async Task<UpdateResult> Update(IOpswatCoordinator coordinator, string productId)
        {
            var finished = Finished(coordinator);
            Assert.True(coordinator.InitiateUpdate(new ProductIdentifier(productId)));
            return (await finished).UpdateResult;
        }

        /// <summary>The status that ends the next operation, once the coordinator is idle again.</summary>
        private static async Task<Status> Finished(IOpswatCoordinator coordinator)
        {
            var finished = new TaskCompletionSource<Status>();
            Status last = null;
            EventHandler<Status> handler = (s, status) =>
            {
                if (status.OperationState == OperationState.Finished)
                {
                    last = status;
                }
                else if (last != null && status.CurrentOperation == Operation.None)
                {
                    finished.TrySetResult(last);
                }
            };
            coordinator.StatusChanged += handler;
            try
            {
                Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(TimeSpan.FromSeconds(30))));
                return await finished.Task;
            }
            finally
            {
                coordinator.StatusChanged -= handler;
            }
        }

        /// <summary>
        /// The SDK as the tests see it: the installed products (inventory) and what the patch database says
        /// about each (catalogue), answered per call; every request is kept.
        /// </summary>
        private sealed class Catalogue : IOpswatSdkApi
        {
            private readonly List<ProductInfo> _inventory = new List<ProductInfo>();
            private readonly Dictionary<int, (string Version, string Latest, string Severity, int Installers)> _catalogue =
                new Dictionary<int, (string, string, string, int)>();
            private readonly List<int> _database = new List<int>();

            public List<DefaultInput> Calls { get; } = new List<DefaultInput>();
            public System.Threading.ManualResetEventSlim Gate { get; } = new System.Threading.ManualResetEventSlim(true);
            public MissingPatch[] MissingPatches { get; set; }
            public bool RestartAfterInstall { get; set; }
            public ReturnCode? InstallError { get; set; }

            public void Product(int signature, string name, string vendor, string version, string latest, int installers,
                string severity = "moderate", bool inDatabase = true, bool patchManagement = false)
            {
                _inventory.Add(new ProductInfo
                {
                    Signature = signature, SignatureName = name, Product = new ProductDetails { Name = name },
                    Vendor = new VendorDetails { Name = vendor }, InstalledForAllUsers = true,
                    Categories = patchManagement ? new[] { Category.PatchMgmt } : null
                });
                _catalogue[signature] = (version, latest, severity, installers);
                if (inDatabase)
                {
                    _database.Add(signature);
                }
            }

            public Result<TOutput, OpswatSdkError> Invoke<TInput, TOutput>(IOpswatMethodInfo<TInput, TOutput> methodInfo)
                where TInput : DefaultInput
                where TOutput : OutputBase
            {
                var input = methodInfo.Input;
                lock (Calls)
                {
                    Calls.Add(input);
                }

                var answer = Answer(input, (int?)input.GetType().GetProperty("Signature")?.GetValue(input) ?? 0);
                return answer is OpswatSdkError error ? Result<TOutput, OpswatSdkError>.Error(error) : (TOutput)answer;
            }

            private object Answer(DefaultInput input, int signature)
            {
                var entry = _catalogue.TryGetValue(signature, out var known) ? known : default;
                switch (input.Method)
                {
                    case MethodId.DetectProducts:
                        Gate.Wait();
                        return new DetectProductsOutput { DetectedProducts = _inventory.ToArray() };
                    case MethodId.LoadPatchDatabase:
                        return new LoadPatchDatabaseOutput
                        {
                            Details = new Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.LoadPatchDatabase.Details { SupportSignatures = _database.ToArray(), SelfUpdateSignatures = new int[0] }
                        };
                    case MethodId.GetProductInfo:
                        return new GetProductInfoOutput { DetectedProduct = _inventory.Single(p => p.Signature == signature) };
                    case MethodId.GetProductPatchLevel:
                        return new GetProductPatchLevelOutput
                        {
                            IsCurrent = entry.Version == entry.Latest,
                            Details = new Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetProductPatchLevel.Details { Version = entry.Latest }
                        };
                    case MethodId.GetVersion:
                        return new GetVersionOutput { Version = entry.Version };
                    case MethodId.GetProductVulnerability:
                        return new GetProductVulnerabilityOutput { Severity = entry.Severity };
                    case MethodId.GetRemediations:
                        return new GetRemediationsOutput { RemediationLink = $"https://vendor.example/{signature}" };
                    case MethodId.GetLatestInstaller:
                        var request = (Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetLatestInstaller.Input)input;
                        return request.Index < entry.Installers
                            ? new GetLatestInstallerOutput { Signature = signature, Index = request.Index, Path = $"{request.DownloadPath}/{signature}-{request.Index}" }
                            : (object)new OpswatSdkError(ReturnCode.ERR_NO_VENDOR_INSTALLER_AVAILABLE, "no more installers");
                    case MethodId.InstallFromFiles:
                        return InstallError.HasValue
                            ? new OpswatSdkError(InstallError.Value, "install failed")
                            : (object)new InstallFromFilesOutput { RequireRestart = RestartAfterInstall ? 1 : 0 };
                    case MethodId.GetAgentState:
                        return new GetAgentStateOutput { Enabled = true };
                    case MethodId.GetMissingPatches:
                        return new GetMissingPatchesOutput { Patches = MissingPatches };
                    case MethodId.InstallMissingPatches:
                        return new InstallMissingPatchesOutput();
                    default:
                        return new OpswatSdkError(ReturnCode.NotImplemented, input.Method.ToString());
                }
            }
        }
    }
}
