using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application;
using Dalrotia.Spotlight.UI.Application.CommandLineActions;
using Dalrotia.Spotlight.UI.Application.Tracking;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.WinApi;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIoc;
using Moq;
using Prism.Modularity;
using Xunit;

namespace Spotlight.Tests.UiPrograms
{
    /// <summary>
    /// The main window (Dalrotia.Spotlight.UI.Application): its command line, and the command line of a second start handed to
    /// the running instance, reach the command-line actions of its plug-ins; its plug-in modules
    /// load by the names it gives them.
    /// </summary>
    public class MainWindowCommandLineTests
    {
        [Fact]
        public void SecondStart_FromTheContextMenu_ShowsTheRunningInstanceAndHandsItTheScan()
        {
            // The context menu (Antivirus.ContextMenu) starts the main window with the temp file of the selection.
            var secondStart = Environment(@"C:\Program Files (x86)\Dalrotia\Security\Dalrotia.Spotlight.UI.Application.exe", "/StartAntivirusScan=tmp4F2A.tmp");
            var messages = new Loopback();
            var appState = new Mock<IApplicationState>();
            var scan = new RecordingAction(CommandLineActionId.StartAntivirusScan);
            var vpn = new RecordingAction(CommandLineActionId.ShowVpnPage);

            ActivateCommandHandler.Initialize(messages, appState.Object);
            new CommandLineArgsHandler(Dispatcher(scan, vpn), Environment(), messages);

            new CommandLineArgsRouter(secondStart, messages).SendCommandLineToOtherInstance();

            Assert.Equal(new[] { "/Activate", "/StartAntivirusScan=tmp4F2A.tmp" }, messages.Sent);
            appState.Verify(s => s.SetToVisible(), Times.Once);
            Assert.Equal(new[] { "tmp4F2A.tmp" }, scan.Parameters);
            Assert.Empty(vpn.Parameters);
        }

        [Fact]
        public async Task OwnCommandLine_GoesToTheActionsThatHaveHandlers_AndAFailingOneStopsNoOther()
        {
            // The service starts the UI for an inbox message and a hidden smart scan; no handler
            // takes ShowInbox here, and the smart scan handler fails.
            var failingScan = new RecordingAction(CommandLineActionId.StartSmartScan, new InvalidOperationException("no service"));
            var url = new RecordingAction(CommandLineActionId.OpenUrl);
            var handler = new CommandLineArgsHandler(Dispatcher(failingScan, url),
                Environment(@"C:\App.exe", "/ShowInbox", "/StartSmartScan", "/OpenUrl=https://www.dalrotia.com/a?b=c", "/source=ipm"), new Loopback());

            await handler.ProcessCommandLineActions();

            Assert.Equal(new string[] { null }, failingScan.Parameters);
            Assert.Equal(new[] { "https://www.dalrotia.com/a?b=c" }, url.Parameters);
        }

        [Fact]
        public void AppOpened_CarriesTheSourceTheVariantOrElseTheTrayIconAndTheFirstAction()
        {
            var telemetry = new Mock<ITelemetryServiceClient>();
            var opened = new List<TelemetryAppOpenedArgs>();
            telemetry.Setup(t => t.AppOpened(It.IsAny<TelemetryAppOpenedArgs>())).Callback<TelemetryAppOpenedArgs>(opened.Add);

            new StartupTracker(new CommandLineArgs(Environment(@"C:\App.exe", "/ShowPlans=get_antivirus", "/source=ipm", "/sourceVariant=rtp_issues_detected", "/StartSmartScan")), telemetry.Object).SendAppOpenEvent();
            new StartupTracker(new CommandLineArgs(Environment(@"C:\App.exe", "/systrayIconIdentifier=tray")), telemetry.Object).SendAppOpenEvent();

            Assert.Equal(("ipm", "rtp_issues_detected", "ShowPlans"), (opened[0].Source, opened[0].SourceVariant, opened[0].Action));
            Assert.Equal((null, "tray", null), (opened[1].Source, opened[1].SourceVariant, opened[1].Action));
        }

        [Fact]
        public void EveryModuleTheMainWindowNames_StandsAtItsName()
        {
            var modules = new ModuleProvider().Modules;

            Assert.Equal(13, modules.Count);
            Assert.All(modules, name => Assert.True(typeof(IModule).IsAssignableFrom(Type.GetType(name, true))));
        }

        internal static IEnvironment Environment(params string[] arguments)
        {
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.GetCommandLineArgs()).Returns(arguments);
            return environment.Object;
        }

        private static ICommandLineActionDispatcher Dispatcher(params ICommandLineAction[] actions) =>
            new CommandLineActionDispatcher(new LazyEnumerable<ICommandLineAction>(actions));

        /// <summary>
        /// WM_COPYDATA between the two instances: what one sends, the other receives.
        /// </summary>
        private sealed class Loopback : IWindowMessageSender, IWindowMessageReceiver
        {
            private readonly Subject<string> _received = new Subject<string>();

            public List<string> Sent { get; } = new List<string>();

            public void Send(string message)
            {
                Sent.Add(message);
                _received.OnNext(message);
            }

            public void StartReceive(IWindowHandleSource source)
            {
            }

            public IDisposable Subscribe(IObserver<string> observer) => _received.Subscribe(observer);
        }

        private sealed class RecordingAction : ICommandLineAction
        {
            private readonly Exception _failure;

            public RecordingAction(CommandLineActionId actionId, Exception failure = null)
            {
                ActionId = actionId;
                _failure = failure;
            }

            public List<string> Parameters { get; } = new List<string>();

            public CommandLineActionId ActionId { get; }

            public Task ExecuteAsync(string parameter)
            {
                Parameters.Add(parameter);
                return _failure == null ? Task.CompletedTask : Task.FromException(_failure);
            }
        }
    }
}
