using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Localization;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using DryIoc.MefAttributedModel;
using Moq;
using Spotlight.Tests.EndpointProtection;

namespace Spotlight.Tests.Antivirus
{
    /// <summary>
    /// The service's container with the assemblies the antivirus plug-ins sit on, the antivirus
    /// plug-in and the older-engine plug-in of the product label's custom assemblies.
    /// </summary>
    internal static class AntivirusService
    {
        public static IContainer Compose(bool toolkitInstalled)
        {
            var container = new Container(Rules.Default.WithMefRules()).WithMultipleSameContractNamesSupport();
            container.RegisterInstance(container);
            var endpointProtection = new Mock<IEndpointProtectionInfo>();
            endpointProtection.Setup(i => i.IsProtectionSdkInstalled).Returns(toolkitInstalled);
            endpointProtection.Setup(i => i.InstallPath).Returns("/opt/dalrotia/epp");
            endpointProtection.Setup(i => i.Version).Returns(Maybe<Version>.None);
            container.RegisterInstance(endpointProtection.Object);
            // What the service registers itself before loading its parts; the user interface's
            // connection is a stand-in, so the plug-in's hosts send their events to nobody here.
            container.RegisterInstance(new Mock<IHostCommunicationService>().Object);
            container.Register<IConnectionServiceHost, HostConnectionService>(Reuse.Singleton);
            container.Register<IProcessAccess, ProcessAccess>(Reuse.Singleton);
            container.RegisterInstance(typeof(ITranslator), TranslationManager.ServiceInstance);
            container.RegisterInstance(typeof(ITranslationManager), TranslationManager.ServiceInstance);
            container.RegisterInstance(typeof(IFileSizeLocalizer), new FileSizeLocalizer(TranslationManager.ServiceInstance));
            container.Register<INativeBridge, NativeBridge>(Reuse.Singleton);

            // The service loads its parts by file name from its folder; those built so far are here.
            foreach (var file in new[]
                     {
                         "ProductLabel.dll", "Common.Communication.dll", "Common.Telemetry.dll", "Service.Core.dll", "Common.Utils.dll",
                         "Service.Licensing.dll", "Common.Messaging.dll", "Service.Plugin.Antivirus.dll", "Plugin.Firewall.Common.dll",
                         "Backends.dll", "Service.Database.dll", "Dalrotia.Oxygen.Common.dll", "Dalrotia.Oxygen.Ncp.dll",
                         "Dalrotia.Oxygen.StatReporter.dll", "Dalrotia.Oxygen.MtsClient.dll", "Dalrotia.Oxygen.Spoc.dll",
                         "Dalrotia.Oxygen.JSInterpreter.dll", "Dalrotia.Common.Crypto.dll", "Dalrotia.Common.JWT.dll",
                         "Dalrotia.Common.ZipArchive.dll", "Dalrotia.Common.Utils.dll",
                     }.Concat(ProductDefinitions.CustomAssemblies))
            {
                container.RegisterExports(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)));
            }

            // Usage statistics go to an analytics backend: a stand-in takes them here.
            container.RegisterInstance(new Mock<ITelemetryServiceHost>().Object);

            // The snoozed modules go to a database of this container's own: the service's file in the
            // machine's data folder stays open in whatever other container of the run opened it.
            container.RegisterDelegate(r => new TemporaryFolder(), Reuse.Singleton);
            container.RegisterDelegate<IDatabaseService>(r => r.Resolve<IDatabaseServiceFactory>().CreateDatabaseService(
                Path.Combine(r.Resolve<TemporaryFolder>().Path, "brain.db")), Reuse.Singleton, IfAlreadyRegistered.Replace);

            return container;
        }
    }

    /// <summary>A folder of one container's own, removed when the container disposes it (after what it made later).</summary>
    internal sealed class TemporaryFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SpotlightAntivirusTests", Guid.NewGuid().ToString("N"));

        public TemporaryFolder() => Directory.CreateDirectory(Path);

        public void Dispose() => Directory.Delete(Path, true);
    }

    /// <summary>
    /// The engine's scanner on this machine's end of the engine pipe: each started scan reports
    /// the given remediations and then ends with the given status.
    /// </summary>
    internal sealed class EngineScanner : IScanner, IDisposable
    {
        private readonly Server _server = new Server(EppClient.PipeName);

        public EngineScanner()
        {
            _server.Register<IScanner>(this);
            _server.Start();
        }

        public List<RemediationItem> Remediations { get; } = new List<RemediationItem>();

        public ScanStatistic Statistic { get; set; }

        public bool FinishOnStart { get; set; } = true;

        public ManualResetEventSlim Stopped { get; } = new ManualResetEventSlim();

        public List<PredefinedScans> StartedScans { get; private set; }

        public ScanConfiguration StartedConfiguration { get; private set; }

        public ScanConfiguration DefaultConfiguration { get; set; } = new ScanConfiguration
        {
            IsArchiveScanEnabled = true,
            ArchiveMaxRecursion = 20,
            ArchiveScanMode = ArchiveScanMode.Default,
            ExcludedArchiveTypes = new List<ArchiveTypes> { ArchiveTypes.OutlookMailbox, ArchiveTypes.Iso },
        };

        public void StartCustomized(List<PredefinedScans> predefinedScans, List<string> paths, ScanConfiguration scanConfiguration)
        {
            StartedScans = predefinedScans;
            StartedConfiguration = scanConfiguration;
            if (FinishOnStart)
            {
                Task.Delay(300).ContinueWith(_ => Finish(Statistic));
            }
        }

        public void Stop()
        {
            Stopped.Set();
            Task.Delay(100).ContinueWith(_ => Finish(new ScanStatistic { EndScanStatus = ScanStatus.Stopped }));
        }

        private void Finish(ScanStatistic statistic)
        {
            foreach (var remediation in Remediations)
            {
                RemediationFinished?.Invoke(this, remediation);
            }

            ScanSessionFinished?.Invoke(this, statistic);
        }

        public void Start(List<PredefinedScans> predefinedScans, List<string> paths) => throw new NotSupportedException();
        public void Pause() => throw new NotSupportedException();
        public void Resume() => throw new NotSupportedException();
        public List<ScanSessionInfo> GetOpenScanSessions() => throw new NotSupportedException();
        public ScanSessionInfo GetCurrentScanSession() => throw new NotSupportedException();

#pragma warning disable 67
        public event EventHandler<ScanStatus> StatusChanged;
        public event EventHandler<ulong> TotalAmountOfFilesToBeScannedCalculated;
        public event EventHandler<string> CurrentScannedFileChanged;
        public event EventHandler<FileItem> FileScanFinished;
        public event EventHandler<MalwareItem> MalwareFound;
#pragma warning restore 67
        public event EventHandler<RemediationItem> RemediationFinished;
        public event EventHandler<ScanStatistic> ScanSessionFinished;

        public void Dispose() => _server.Dispose();
    }
}
