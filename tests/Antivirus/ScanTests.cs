using System.Linq;
using System.Threading;
using Dalrotia.EndpointProtection;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIoc;
using Xunit;
using ScanStatus = Dalrotia.EndpointProtection.ScanStatus;

namespace Spotlight.Tests.Antivirus
{
    [Collection(EngineCollection.Name)]
    public class ScanTests
    {
        [Fact]
        public void Without_the_toolkit_scans_go_to_the_older_engine_of_the_custom_assemblies()
        {
            using var container = AntivirusService.Compose(toolkitInstalled: false);

            var scanner = container.Resolve<IAntivirusScanner>();

            Assert.Equal("Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scanner.AntivirusScanner", scanner.GetType().FullName);
        }

        [Fact]
        public void An_on_demand_scan_runs_in_the_engine_and_its_remediations_become_the_result()
        {
            using var engine = new EngineScanner
            {
                Statistic = new ScanStatistic { ScannedFilesCount = 40, DetectedFilesCount = 3, RemediationSuccessCount = 2, EndScanStatus = ScanStatus.Finished },
            };
            engine.Remediations.Add(new RemediationItem { FilePath = @"C:\a.exe", MalwareName = "EICAR", QuarantineGroupId = "q1", Success = true });
            engine.Remediations.Add(new RemediationItem { FilePath = @"C:\b.exe", MalwareName = "Worm", Success = true });
            engine.Remediations.Add(new RemediationItem { FilePath = @"C:\c.exe", MalwareName = "Rootkit", QuarantineGroupId = "q2", Success = false });
            engine.Remediations.Add(new RemediationItem { FilePath = @"C:\Windows", MalwareName = "Generic", IsGeneric = true, Success = true });
            using var container = AntivirusService.Compose(toolkitInstalled: true);
            ((IAsyncStartable)container.Resolve<IReconnectingClient>()).StartAsync(CancellationToken.None).Wait(10000);
            var scanner = container.Resolve<IAntivirusScanner>();
            AntivirusScanState finished = null;
            var done = new ManualResetEventSlim();
            scanner.ScanFinished += (sender, e) => { finished = e.State; done.Set(); };

            scanner.StartScan(new AntivirusScanArgs { ScanType = AvScanType.Standard, Profiles = new[] { AvScanProfile.Quick }, ActionOnDetection = AvScanActionOnDetection.Quarantine });

            Assert.True(done.Wait(20000));
            Assert.Equal("QuickSystem", engine.StartedScans.Single().ToString());
            Assert.True(engine.StartedConfiguration.QuarantineInfectedFileBeforeDeletion);
            Assert.Equal(ArchiveScanMode.UseExcludedArchiveTypes, engine.StartedConfiguration.ArchiveScanMode);
            Assert.Contains(ArchiveTypes.BsdMailbox, engine.StartedConfiguration.ExcludedArchiveTypes);
            Assert.Equal(AvScanStatus.Finished, finished.Status);
            Assert.Equal((40, 3, 2, 1), (finished.Scanned, finished.Detected, finished.Fixed, finished.Quarantined));
            Assert.Equal(new[] { @"C:\a.exe EICAR Repaired", @"C:\b.exe Worm Repaired", @"C:\c.exe Rootkit NotRepaired" },
                finished.Detections.Select(d => $"{d.Name} {d.Malware} {d.DetectionStatus}").OrderBy(d => d));
        }

        [Fact]
        public void The_UIs_remove_takes_a_queued_scan_out_and_its_cancel_stops_the_running_one_in_the_engine()
        {
            using var engine = new EngineScanner { FinishOnStart = false };
            using var container = AntivirusService.Compose(toolkitInstalled: true);
            ((IAsyncStartable)container.Resolve<IReconnectingClient>()).StartAsync(CancellationToken.None).Wait(10000);
            var scanner = container.Resolve<IAntivirusScanner>();
            var queue = container.Resolve<IScanQueueServiceHost>();
            var args = new AntivirusScanArgs { ScanType = AvScanType.Standard, Profiles = new[] { AvScanProfile.Full } };
            var running = scanner.StartScan(args);
            var queued = scanner.StartScan(args);
            SpinWait.SpinUntil(() => engine.StartedScans != null, 10000);

            queue.ChangeScan(new ScanQueueItemActionArgs { SessionId = queued, RequiredAction = ScanQueueItemActionArgs.Action.Remove });
            queue.ChangeScan(new ScanQueueItemActionArgs { SessionId = running, RequiredAction = ScanQueueItemActionArgs.Action.Cancel });

            Assert.True(engine.Stopped.Wait(10000));
            Assert.True(SpinWait.SpinUntil(() => queue.GetQueueItem(new GetQueueItemRequest { SessionId = running }).Item?.State == "ICanceledScan", 10000));
            Assert.Equal("FullSystem", engine.StartedScans.Single().ToString());
            Assert.DoesNotContain(queue.GetQueue().Items, i => i.SessionId == queued);
        }
    }

    [CollectionDefinition(Name)]
    public class EngineCollection
    {
        /// <summary>Tests that serve the engine pipe, whose name is fixed, run one after another.</summary>
        public const string Name = "Endpoint protection engine pipe";
    }
}
