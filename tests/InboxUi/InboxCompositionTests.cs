using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using Moq;
using Moq.Language.Flow;
using Prism.DryIoc;
using Prism.Modularity;
using Prism.Regions;
using Spotlight.Tests.UiPrograms;
using Xunit;

namespace Spotlight.Tests.InboxUi
{
    /// <summary>
    /// The inbox as the main window composes it (its exports, then the core module and the NCP, dashboard and
    /// inbox modules), with the service faked at its client. The window that /ShowInbox has the UI thread make
    /// is WPF's: its view model is taken from the container as the window takes it.
    /// </summary>
    [Collection(UiAssemblyTypesCollection.Name)]
    public class InboxCompositionTests
    {
        private const string BridgeScript = "var PlatformBridge = { processSync: function () {} };";

        // The messages' evaluator has the service told of every new state.
        private const string EvaluatorScript =
            "function Evaluator() {}" +
            "function saveInboxMessageLocalStateAndDetermineIfBroadcastRequired(id, state) { return JSON.stringify({ status: 0, isBroadcastRequired: true }); }";

        private static readonly string[] Modules =
        {
            "Dalrotia.Spotlight.Core.Ui.CoreUiModule, Spotlight.Core.Ui", "Dalrotia.Spotlight.UI.Plugin.Ncp.NcpModule, UI.Plugin.Ncp",
            "Dalrotia.Spotlight.UI.Plugin.Dashboard.DashboardModule, UI.Plugin.Dashboard",
            "Dalrotia.Spotlight.UI.Plugin.Inbox.InboxModule, UI.Plugin.Inbox"
        };

        private readonly Mock<INcpServiceClient> _client = new Mock<INcpServiceClient>();
        private readonly List<UpdateMessage> _updates = new List<UpdateMessage>();

        [Fact]
        public async Task ShowInbox_ListsTheServicesInboxMessages_AndReadingOrDeletingOneTellsTheService()
        {
            Reply<List<MCRecordData>>(m => m is GetMessageList, new List<MCRecordData>
            {
                Record("welcome", "INBOX", "UNREAD"), Record("tips", "inbox", "READ"), Record("alert", "ALERT", "NEW"), Record("gone", "INBOX", "DELETED")
            });
            Reply<IFileStorage>(m => m is GetPlatformBridgeMessage, new FileStorage { Data = Encoding.Default.GetBytes(BridgeScript) });
            Reply<IFileStorage>(m => m is GetEvaluatorMessage, new FileStorage { Data = Encoding.Default.GetBytes(EvaluatorScript) });
            Reply<IFileStorage>(m => m is GetResourcesMessage, new FileStorage { Payload = new[] { ("index.html", Encoding.UTF8.GetBytes("<html></html>")) } });
            Reply<Nil>(m => m is UpdateMessage, null).Callback((NcpSendCommandArgs a) => { lock (_updates) _updates.Add((UpdateMessage)a.Message); });
            var uiThread = new List<Action>();
            var dispatcher = new Mock<IUiThreadDispatcher>();
            dispatcher.Setup(d => d.Invoke(It.IsAny<Action>())).Callback<Action>(uiThread.Add);
            IContainer container = InboxContainer(dispatcher.Object);

            // The other plug-ins' actions need WPF to be made: the inbox's is the one its assembly exports.
            var action = Assert.Single(container.GetServiceRegistrations(),
                r => r.ServiceType == typeof(ICommandLineAction) && r.ImplementationType.Assembly == typeof(IMessagesViewModel).Assembly);
            var showInbox = (ICommandLineAction)container.Resolve(action.ImplementationType);
            Assert.Equal(CommandLineActionId.ShowInbox, showInbox.ActionId);
            await showInbox.ExecuteAsync(null);
            Assert.Single(uiThread);

            var inbox = container.Resolve<IMessagesViewModel>();
            Assert.True(Until(() => inbox.Messages.Count == 2));
            Assert.Equal(new[] { ("tips subject", true), ("welcome subject", false) }, inbox.Messages.Select(m => (m.Subject, m.IsRead)).OrderBy(m => m.Subject));

            // A message's evaluator starts on the thread pool as the inbox reads it; a state saved before it has
            // is reported lost, so the selection is made again until the service is told.
            IMessageViewModel welcome = inbox.Messages.Single(m => m.Subject == "welcome subject");
            inbox.SelectedMessage = welcome;
            Assert.True(Until(() => Updated("welcome", "READ") || Retry(welcome.Select)));

            welcome.DeleteAction.Command.Execute(null);
            Assert.DoesNotContain(welcome, inbox.Messages);
            Assert.True(inbox.Messages.Single().IsRead);
            Assert.True(Until(() => Updated("welcome", "DELETED")));
        }

        private IContainer InboxContainer(IUiThreadDispatcher dispatcher)
        {
            IContainer container = MainWindowCompositionTests.MainWindowContainer();
            var translation = new Mock<ITranslationManager>();
            translation.Setup(t => t.LanguageChangeFeed).Returns(Observable.Never<Unit>());
            container.RegisterInstance(translation.Object);
            container.RegisterInstance(new Mock<IRegionManager>().Object);
            foreach (string module in Modules)
            {
                try
                {
                    ((IModule)container.Resolve(Type.GetType(module, true))).RegisterTypes(new DryIocContainerExtension(container));
                }
                catch (FileNotFoundException)
                {
                    // The NCP module's debug views, registered last, are WPF's.
                }
            }

            container.RegisterInstance(_client.Object);
            container.RegisterInstance(new Mock<INcpTelemetryServiceClient>().Object);
            container.RegisterInstance(dispatcher);
            container.RegisterInstance<IScheduler>(ImmediateScheduler.Instance, serviceKey: "UiScheduler");
            return container;
        }

        private static MCRecordData Record(string id, string mode, string state) => new MCRecordData
        {
            MessageId = id,
            MessageMode = mode,
            MessageState = state,
            MessageSubject = id + " subject",
            MessageViewableState = true,
            MessageEvaluatorName = "inbox",
            MessageEvaluatorVersion = 1,
            MessageExpirationTimeStamp = DateTimeOffset.UtcNow.AddDays(7).ToUnixTimeMilliseconds()
        };

        private IReturnsResult<INcpServiceClient> Reply<T>(Func<MessageBase, bool> match, T payload) =>
            _client.Setup(c => c.SendCallbackCommand<T>(It.Is<NcpSendCommandArgs>(a => match(a.Message))))
                   .Returns(new NcpResponse<T> { Response = EResponse.Ok, Message = new MessageBase<T> { Result = true, Payload = payload } });

        private bool Updated(string id, string state)
        {
            lock (_updates)
            {
                return _updates.Any(u => u.NcpMessageId == id && u.MessageState == state);
            }
        }

        private static bool Retry(Action action)
        {
            action();
            return false;
        }

        private static bool Until(Func<bool> condition)
        {
            for (var i = 0; i < 100; i++)
            {
                if (condition())
                {
                    return true;
                }

                Thread.Sleep(100);
            }

            return false;
        }
    }
}
