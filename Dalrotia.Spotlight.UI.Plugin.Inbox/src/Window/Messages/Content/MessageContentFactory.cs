using System;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content
{
    /// <summary>
    /// Makes the page of an inbox message: its files and the bridge script from the service, its
    /// evaluator started in the inbox evaluator, and the inbox native bridge that the page talks to.
    /// </summary>
    [ExportEx(typeof(IMessageContentFactory))]
    internal sealed class MessageContentFactory : IMessageContentFactory
    {
        private const int BridgeVersion = 1;

        private readonly IScriptStorage _scriptStorage;
        private readonly IContentStorage _contentStorage;
        private readonly INcpEvaluator _evaluator;
        private readonly INativeBridge _nativeBridge;
        private readonly INcpTelemetryServiceClient _telemetry;

        public MessageContentFactory(
            IScriptStorage scriptStorage,
            IContentStorage contentStorage,
            [ImportEx(DisplayContext.Inbox)] INcpEvaluator evaluator,
            [ImportEx(DisplayContext.Inbox)] INativeBridge nativeBridge,
            INcpTelemetryServiceClient telemetry)
        {
            _scriptStorage = scriptStorage;
            _contentStorage = contentStorage;
            _evaluator = evaluator;
            _nativeBridge = nativeBridge;
            _telemetry = telemetry;
        }

        public IMessageContentModel Create(MCRecordData record)
        {
            MessageId id = _evaluator.Initialize(record);
            IWebContent files = _contentStorage.GetContent(record.MessageId, record.MessageContentVersion);
            return new MessageContent(id, _scriptStorage.GetBridgeScript(BridgeVersion), files, _nativeBridge, _telemetry);
        }

        private sealed class MessageContent : IMessageContent, IMessageContentModel
        {
            private readonly IWebContent _files;
            private readonly INcpTelemetryServiceClient _telemetry;

            public MessageContent(MessageId messageId, string bridgeScript, IWebContent files, INativeBridge bridge, INcpTelemetryServiceClient telemetry)
            {
                MessageId = messageId;
                BridgeScript = bridgeScript;
                _files = files;
                Bridge = bridge;
                _telemetry = telemetry;
            }

            public MessageId MessageId { get; }

            public string BridgeScript { get; }

            public INativeBridge Bridge { get; }

            public IMessageContent Content => this;

            public Maybe<byte[]> Get(Uri uri) => _files.Get(uri);

            public void TrackShown() =>
                _telemetry.MessageShown(new NcpMessageShownArgs { MtsMessageId = MessageId.Id, DisplayContext = DisplayContext.Inbox });
        }
    }
}
