using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.JSInterpreter;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Services;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Feed;
using Dalrotia.Spotlight.UI.Resources;
using Moq;
using Xunit;
using INcpService = Dalrotia.Spotlight.UI.Plugin.Ncp.Services.INcpService;
using IScriptStorage = Dalrotia.Spotlight.UI.Plugin.Ncp.Services.IScriptStorage;
using MessageId = Dalrotia.Spotlight.UI.Common.Ncp.Data.MessageId;

namespace Spotlight.Tests.InboxUi
{
    // The inbox plug-in: a message's new local state goes through its evaluator script, which
    // decides whether the service is told; the message actions save their state.
    public class InboxUiTests
    {
        private const string BridgeScript = "var lastContext; var PlatformBridge = { processSync: function (api, args) { lastContext = args.displayContext; } };";

        // The evaluator keeps the local states and asks for a broadcast only when a message is read.
        private const string EvaluatorScript =
            "var saved = {};" +
            "function Evaluator() { return lastContext; }" +
            "function saveInboxMessageLocalStateAndDetermineIfBroadcastRequired(id, state) {" +
            "  saved[id] = state; return JSON.stringify({ status: 0, isBroadcastRequired: state === 'READ' }); }";

        private readonly Mock<ITaskRunner> _taskRunner = new Mock<ITaskRunner>();
        private readonly Mock<INcpService> _ncp = new Mock<INcpService>();
        private readonly Mock<INcpTelemetryServiceClient> _telemetry = new Mock<INcpTelemetryServiceClient>();

        public InboxUiTests()
        {
            _taskRunner.Setup(t => t.StartOnThreadPoolThread(It.IsAny<Action>())).Callback((Action a) => a());
            _taskRunner.Setup(t => t.StartOnThreadPoolThread(It.IsAny<Func<Task>>())).Callback((Func<Task> f) => f().GetAwaiter().GetResult());
        }

        [Fact]
        public void MessageState_IsSavedByTheMessagesEvaluator_AndSentToTheServiceOnlyWhenItAsks()
        {
            var scripts = new Mock<IScriptStorage>();
            scripts.Setup(s => s.GetBridgeScript(1)).Returns(BridgeScript);
            scripts.Setup(s => s.GetEvaluatorScript("inbox", 4)).Returns(EvaluatorScript);
            var bridge = new Mock<INativeBridge>();
            var config = new OxygenConfiguration();
            var evaluator = new NcpEvaluator(new ScriptContextFactory(config, new ScriptLogger(config)), scripts.Object, bridge.Object, _taskRunner.Object, DisplayContext.Inbox);
            var service = new MessageStateService(_ncp.Object, evaluator, _taskRunner.Object, _telemetry.Object);

            MessageId id = evaluator.Initialize(new MCRecordData { MessageId = "inbox-state-1", MessageEvaluatorName = "inbox", MessageEvaluatorVersion = 4 });
            bridge.Verify(b => b.SetDisplayContext(DisplayContext.Inbox));
            bridge.Verify(b => b.SetMessageId("inbox-state-1"));

            service.Update(id, MessageState.Unread);
            _ncp.Verify(n => n.UpdateMessageState(It.IsAny<MessageId>(), It.IsAny<string>()), Times.Never);
            service.Update(id, MessageState.Read);
            _ncp.Verify(n => n.UpdateMessageState(id, "READ"));
            _telemetry.Verify(t => t.Send(It.IsAny<NcpTelemetryArgs>()), Times.Never);

            // A message whose evaluator never started cannot save its state; that is reported.
            MessageId other = MessageId.From(new MCRecordData { MessageId = "inbox-state-2" });
            service.Update(other, MessageState.Deleted);
            _telemetry.Verify(t => t.Send(It.Is<NcpTelemetryArgs>(a => a.MessageId == "inbox-state-2" && a.EventType == "FAILED_SAVEINBOXMESSAGELOCALSTATE")));
            _ncp.Verify(n => n.UpdateMessageState(other, It.IsAny<string>()), Times.Never);
        }

        [Fact]
        public void MessageActions_SaveTheirStateWithTelemetry_AndADeletedMessageLeavesTheList()
        {
            var message = new Mock<IMessageModel>();
            MessageId id = MessageId.From(new MCRecordData { MessageId = "inbox-action" });
            message.Setup(m => m.Id).Returns(id);
            var state = new Mock<IMessageStateService>();
            var repository = new Mock<IMessageRepository>();
            var telemetry = new Mock<ITelemetry>();
            var telemetryEvent = new Mock<ITelemetryEvent>();
            telemetry.Setup(t => t.CreateEvent(It.IsAny<string>())).Returns(telemetryEvent.Object);
            telemetryEvent.Setup(e => e.WithProperty(It.IsAny<TelemetryEventProperty>())).Returns(telemetryEvent.Object);
            var language = new Subject<Unit>();
            var translation = new Mock<ITranslationManager>();
            translation.Setup(t => t.LanguageChangeFeed).Returns(language);
            translation.Setup(t => t.Translate(It.IsAny<string>())).Returns((string key) => key);

            var delete = new DeleteMessageViewModel(new DeleteMessageActionModel(message.Object, repository.Object, state.Object), telemetry.Object, translation.Object);
            var unread = new MarkMessageAsUnreadViewModel(new MarkMessageAsUnreadActionModel(message.Object, state.Object), telemetry.Object, translation.Object);
            string changed = null;
            unread.PropertyChanged += (_, e) => changed = e.PropertyName;

            delete.Command.Execute("Spotlight Inbox Context Menu Click");
            state.Verify(s => s.Update(id, MessageState.Deleted));
            repository.Verify(r => r.Remove(message.Object));
            telemetry.Verify(t => t.CreateEvent("Spotlight Inbox Context Menu Click"));
            telemetryEvent.Verify(e => e.WithProperty(It.Is<TelemetryEventProperty>(p => p.Name == "command" && (string)p.Value == "delete_message")));
            telemetryEvent.Verify(e => e.Send());

            unread.Command.Execute(null);
            state.Verify(s => s.Update(id, MessageState.Unread));
            telemetry.Verify(t => t.CreateEvent(It.IsAny<string>()), Times.Once);
            Assert.Equal("InboxContextMenuMarkAsUnread", unread.Description);
            language.OnNext(Unit.Default);
            Assert.Equal(nameof(unread.Description), changed);
        }
    }
}
