using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Text;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Commands;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services.Overlay;
using Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels;
using Moq;
using Xunit;
using NcpMessageId = Dalrotia.Spotlight.UI.Common.Ncp.Data.MessageId;
using INcpService = Dalrotia.Spotlight.UI.Plugin.Ncp.Services.INcpService;
using NcpService = Dalrotia.Spotlight.UI.Plugin.Ncp.Services.NcpService;

namespace Spotlight.Tests.NcpUi
{
    // The main window's NCP plug-in: the alert overlay a command line asks for, the page's alert
    // requests answered in the window, and the messages it reads from the service.
    public class NcpUiTests
    {
        private readonly Mock<INcpServiceClient> _client = new Mock<INcpServiceClient>();

        private static MCRecordData Record(string id, string mode = "ALERT", string state = "NEW", bool viewable = true, double hoursLeft = 1) =>
            new MCRecordData
            {
                MessageId = id,
                MessageMode = mode,
                MessageState = state,
                MessageViewableState = viewable,
                MessageExpirationTimeStamp = DateTimeOffset.UtcNow.AddHours(hoursLeft).ToUnixTimeMilliseconds()
            };

        private void Reply<T>(Func<MessageBase, bool> match, T payload, bool result = true) =>
            _client.Setup(c => c.SendCallbackCommand<T>(It.Is<NcpSendCommandArgs>(a => match(a.Message))))
                   .Returns(new NcpResponse<T> { Response = EResponse.Ok, Message = new MessageBase<T> { Result = result, Payload = payload } });

        private static ITimeoutStrategy Timeout(IObservable<Unit> source)
        {
            var strategy = new Mock<ITimeoutStrategy>();
            strategy.Setup(s => s.Subscribe(It.IsAny<IObserver<Unit>>())).Returns((IObserver<Unit> o) => source.Subscribe(o));
            return strategy.Object;
        }

        private static IMessageModel Model(string id) =>
            new MessageModel(NcpMessageId.From(Record(id)), "bridge", new Mock<IWebContent>().Object, new Mock<INativeBridge>().Object);

        [Fact]
        public async Task OverlayCommand_ShowsALoadedMessage_WithTheStrategyOfTheApplicationState()
        {
            var messageBox = new Mock<IMessageBox>();
            var viewModel = new Mock<INcpOverlayViewModel>();
            var state = new Mock<IApplicationStateFeed>();
            var dispatcher = new Mock<IUiThreadDispatcher>();
            dispatcher.Setup(d => d.Invoke(It.IsAny<Action>())).Callback((Action a) => a());
            ITimeoutStrategy plain = Timeout(Subject.Synchronize(new Subject<Unit>()));
            IApplicationStateOrTimeoutStrategy orState = new Mock<IApplicationStateOrTimeoutStrategy>().Object;
            var command = new ShowMainUiOverlayAlertCommand(messageBox.Object, dispatcher.Object, viewModel.Object, state.Object, () => plain, () => orState);

            await command.ExecuteAsync(" ");
            viewModel.Verify(v => v.InitializeAsync(It.IsAny<MessageId>(), It.IsAny<ITimeoutStrategy>()), Times.Never);

            state.Setup(s => s.CurrentState).Returns(ApplicationState.Hidden);
            viewModel.Setup(v => v.InitializeAsync(MessageId.Create("m1"), orState)).ReturnsAsync(false);
            await command.ExecuteAsync("m1");
            messageBox.Verify(m => m.Show(It.IsAny<Dalrotia.Spotlight.Core.Ui.Foundation.IViewModel>(), It.IsAny<Action<ModalDialogResultEventArgs>>()), Times.Never);

            state.Setup(s => s.CurrentState).Returns(ApplicationState.Normal);
            viewModel.Setup(v => v.InitializeAsync(MessageId.Create("m1"), plain)).ReturnsAsync(true);
            await command.ExecuteAsync("m1");
            messageBox.Verify(m => m.Show(viewModel.Object, null), Times.Once);
        }

        [Fact]
        public async Task OverlayViewModel_ShowsAtTheAskedSize_AndClosesOnItsOwnCloseOrATimeoutBeforeDisplay()
        {
            var provider = new Mock<IMessageProvider>();
            provider.Setup(p => p.GetMessageAsync(MessageId.Create("m1"))).ReturnsAsync(Maybe<IMessageModel>.Some(Model("m1")));
            provider.Setup(p => p.GetMessageAsync(MessageId.Create("gone"))).ReturnsAsync(Maybe<IMessageModel>.None);
            var dispatcher = new Mock<IUiThreadDispatcher>();
            dispatcher.Setup(d => d.Invoke(It.IsAny<Action>())).Callback((Action a) => a());
            var handler = new AlertApiHandler();
            var viewModel = new NcpOverlayViewModel(provider.Object, handler, dispatcher.Object);
            var closed = new List<ModalDialogResultEventArgs>();
            viewModel.DialogClosed += (_, e) => closed.Add(e);
            var timeout = new Subject<Unit>();

            Assert.False(await viewModel.InitializeAsync(MessageId.Create("gone"), Timeout(timeout)));

            Assert.True(await viewModel.InitializeAsync(MessageId.Create("m1"), Timeout(timeout)));
            Assert.False(viewModel.IsDisplayed);
            handler.Handle(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.DisplayAlert, Arguments = "{\"width\":400,\"height\":300}" });
            Assert.True(viewModel.IsDisplayed);
            Assert.Equal((400d, 300d), (viewModel.Width, viewModel.Height));
            timeout.OnNext(Unit.Default);
            handler.Handle(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.CloseAlert, Arguments = "{\"messageId\":\"other\"}" });
            Assert.Empty(closed);
            handler.Handle(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.CloseAlert, Arguments = "{\"messageId\":\"m1\",\"closingReason\":\"dismiss\"}" });
            Assert.Equal(ModalDialogResult.Ok, Assert.Single(closed).Result);
            Assert.Equal("dismiss", closed[0].Data);

            closed.Clear();
            await viewModel.InitializeAsync(MessageId.Create("m1"), Timeout(timeout));
            timeout.OnNext(Unit.Default);
            Assert.Equal(ModalDialogResult.Cancel, Assert.Single(closed).Result);
            Assert.False(viewModel.IsDisplayed);
        }

        [Fact]
        public void AlertRequests_AreAnsweredInTheWindow_OtherCommandsGoToTheService()
        {
            var handler = new AlertApiHandler();
            var callback = new ClientCallback(_client.Object, handler);
            Reply<Nil>(m => m is ProductMessage, null);

            var display = callback.SendCommand<Status>(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.Display, Arguments = "{\"width\":1,\"height\":2}" });
            Assert.True(display.Result);
            Assert.Equal(Status.Success, display.Payload);
            Assert.True(callback.SendCommand<Nil>(new ProductMessage()).Result);
            _client.Verify(c => c.SendCallbackCommand<Status>(It.IsAny<NcpSendCommandArgs>()), Times.Never);

            // A close without a message id, an unknown type and a request after disposal all fail.
            Assert.False(callback.SendCommand<Status>(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.Close, Arguments = "{\"closingReason\":\"x\"}" }).Result);
            Assert.False(handler.Handle(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.Minimize }).Result);
            handler.Dispose();
            Assert.False(handler.Handle(new AlertApiMessage { Type = AlertApiMessage.AlertApiType.Display, Arguments = "{}" }).Result);
        }

        [Fact]
        public async Task OverlayMessages_AreOnlyLiveViewableAlerts_BuiltFromTheStoredScriptAndContent()
        {
            var callback = new Mock<INcpProductCallback>();
            callback.Setup(c => c.SendCommand<IFileStorage>(It.Is<GetPlatformBridgeMessage>(m => m.BridgeVersion == 1)))
                    .Returns(new MessageBase<IFileStorage> { Result = true, Payload = Storage(Encoding.Default.GetBytes("bridge v1")) });
            callback.Setup(c => c.SendCommand<IFileStorage>(It.Is<GetResourcesMessage>(m => m.NcpMessageId == "live" && m.NcpMessageVersion == 3)))
                    .Returns(new MessageBase<IFileStorage> { Result = true, Payload = Storage(null, ("index.html", new byte[] { 1 }), ("app.js", new byte[] { 2 })) });
            callback.Setup(c => c.SendCommand<IFileStorage>(It.IsAny<GetEvaluatorMessage>())).Returns(new MessageBase<IFileStorage> { Result = false });
            var records = new Dictionary<string, MCRecordData>
            {
                ["live"] = Record("live"),
                ["deleted"] = Record("deleted", state: "DELETED"),
                ["expired"] = Record("expired", hoursLeft: -1),
                ["hidden"] = Record("hidden", viewable: false),
                ["banner"] = Record("banner", mode: "ui_replacement")
            };
            records["live"].MessageContentVersion = 3;
            var ncp = new Mock<INcpService>();
            ncp.Setup(n => n.FetchRecord(It.IsAny<string>())).Returns((string id) => records.GetValueOrNone(id));
            var evaluator = new Mock<INcpEvaluator>();
            evaluator.Setup(e => e.Initialize(It.IsAny<MCRecordData>())).Returns((MCRecordData r) => NcpMessageId.From(r));
            var factory = new Mock<IFactory<DisplayContext, INativeBridge, INcpEvaluator>>();
            var bridge = new Mock<IOverlayNativeBridge>().Object;
            factory.Setup(f => f.Create(DisplayContext.MainUiOverlay, bridge)).Returns(evaluator.Object);
            var clock = new Mock<IClock>();
            clock.Setup(c => c.UtcNow).Returns(DateTime.UtcNow);
            var scripts = new ScriptStorage(callback.Object);
            var provider = new MessageProvider(ncp.Object, new TaskRunner(), scripts, new ContentStorage(callback.Object), bridge, factory.Object, clock.Object);

            foreach (var id in new[] { "deleted", "expired", "hidden", "banner", "missing" })
            {
                Assert.False((await provider.GetMessageAsync(MessageId.Create(id))).HasValue(), id);
            }

            var model = (await provider.GetMessageAsync(MessageId.Create("live"))).ValueOrThrow("no model");
            Assert.Equal("live", model.MessageId.Id);
            Assert.Equal("bridge v1", model.BridgeScript);
            Assert.Equal(new byte[] { 1 }, model.Content.Get(new Uri("https://message.local/")).ValueOrDefault());
            Assert.Equal(new byte[] { 2 }, model.Content.Get(new Uri("https://message.local/app.js")).ValueOrDefault());
            Assert.False(model.Content.Get(new Uri("https://message.local/other.css")).HasValue());
            Assert.Null(scripts.GetEvaluatorScript("eval", 2));
        }

        private static IFileStorage Storage(byte[] data, params (string Name, byte[] Content)[] files)
        {
            var storage = new Mock<IFileStorage>();
            storage.Setup(s => s.Data).Returns(data);
            storage.Setup(s => s.Payload).Returns(files);
            return storage.Object;
        }

        [Fact]
        public void NcpService_ReadsMessagesAndSendsStateUpdates_FailuresGiveNothing()
        {
            var config = new Mock<Dalrotia.Oxygen.Common.IOxygenConfiguration>();
            var service = new NcpService(_client.Object, config.Object);
            Reply(m => m is GetMessageList, new List<MCRecordData> { Record("a") });
            Reply(m => m is GetMCRecordMessage g && g.NCPMessageId == "a", Record("a"));
            Reply<MCRecordData>(m => m is GetMCRecordMessage g && g.NCPMessageId == "b", null, result: false);
            UpdateMessage sent = null;
            _client.Setup(c => c.SendCallbackCommand<Nil>(It.IsAny<NcpSendCommandArgs>()))
                   .Callback((NcpSendCommandArgs a) => sent = (UpdateMessage)a.Message)
                   .Returns(new NcpResponse<Nil> { Response = EResponse.Ok, Message = new MessageBase<Nil> { Result = true } });
            var record = Record("state-update");
            record.MessageInboxOwner = "owner";
            record.MessageInboxType = "inbox";

            Assert.Equal("a", Assert.Single(service.FetchRecords()).MessageId);
            Assert.True(service.FetchRecord("a").HasValue());
            Assert.False(service.FetchRecord("b").HasValue());
            Assert.True(service.UpdateMessageState(NcpMessageId.From(record), "READ"));
            Assert.Equal(("state-update", "owner", "READ", "inbox"), (sent.NcpMessageId, sent.EntityId, sent.MessageState, sent.InboxType));

            _client.Setup(c => c.SendCallbackCommand<List<MCRecordData>>(It.IsAny<NcpSendCommandArgs>()))
                   .Returns(new NcpResponse<List<MCRecordData>> { Response = EResponse.Error });
            Assert.Empty(service.FetchRecords());
        }

        [Fact]
        public void HiddenLaunchTimeout_EndsAfterAMinuteOrAtTheNextApplicationStateChange()
        {
            var state = new BehaviorSubject<ApplicationState>(ApplicationState.Hidden);
            var feed = new Mock<IApplicationStateFeed>();
            feed.Setup(f => f.Subscribe(It.IsAny<IObserver<ApplicationState>>())).Returns((IObserver<ApplicationState> o) => state.Subscribe(o));
            var scheduler = new HistoricalScheduler();
            var strategy = new ApplicationStateOrTimeoutStrategy(feed.Object, scheduler);
            int ended = 0;

            using (strategy.Subscribe(_ => ended++))
            {
                state.OnNext(ApplicationState.Hidden);
                Assert.Equal(0, ended);
                state.OnNext(ApplicationState.Normal);
                scheduler.AdvanceBy(TimeSpan.FromMinutes(2));
                Assert.Equal(1, ended);
            }

            using (strategy.Subscribe(_ => ended++))
            {
                scheduler.AdvanceBy(TimeSpan.FromSeconds(59));
                Assert.Equal(1, ended);
                scheduler.AdvanceBy(TimeSpan.FromSeconds(1));
                Assert.Equal(2, ended);
            }
        }
    }
}
