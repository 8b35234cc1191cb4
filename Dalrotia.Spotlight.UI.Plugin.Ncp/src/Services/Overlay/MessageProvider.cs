/*
 * Supplies overlay message models. It fetches an NCP record by id on a thread-pool thread and
 * keeps it only if it is an alert-mode message that is not deleted, not expired and viewable. It
 * then builds a model from the shared bridge script, the stored content for the record's content
 * version, and an evaluator initialized for the record. The evaluator is created once, in the
 * constructor, for the main UI overlay display context with the overlay native bridge, and is
 * reused for every message.
 */
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay;
using Dalrotia.Oxygen.Common;
using IClock = Dalrotia.Spotlight.Common.Utils.Timer.IClock;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services.Overlay
{
    internal sealed class MessageProvider : IMessageProvider
    {
        private const int BridgeVersion = 1;

        private readonly INcpService _ncp;
        private readonly ITaskRunner _taskRunner;
        private readonly IScriptStorage _scriptStorage;
        private readonly IContentStorage _contentStorage;
        private readonly IOverlayNativeBridge _nativeBridge;
        private readonly INcpEvaluator _evaluator;
        private readonly IClock _clock;
        
        public MessageProvider(
            INcpService ncp,
            ITaskRunner taskRunner,
            IScriptStorage scriptStorage,
            IContentStorage contentStorage,
            IOverlayNativeBridge nativeBridge,
            IFactory<DisplayContext,INativeBridge,INcpEvaluator> evaluatorFactory,
            IClock clock)
        {
            _ncp = ncp;
            _taskRunner = taskRunner;
            _scriptStorage = scriptStorage;
            _contentStorage = contentStorage;
            _nativeBridge = nativeBridge;
            _clock = clock;
            _evaluator = evaluatorFactory.Create(DisplayContext.MainUiOverlay, nativeBridge);
        }
        
        public async Task<Maybe<IMessageModel>> GetMessageAsync(MessageId messageId)
        {
            // The fetch is a synchronous NCP call, so it is moved off the calling thread. The
            // record is looked up by the string form of the MessageId.
            var optionalRecord = await _taskRunner.RunOnThreadPoolThread(() => _ncp.FetchRecord(messageId.ToString()));
            return optionalRecord.Where(CanConvert).Select(Convert);
        }

        private bool CanConvert(MCRecordData record)
        {
            return IsOverlayMessage(record) && IsAlive(record) && IsMessageViewable(record);
        }
        
        private static bool IsOverlayMessage(MCRecordData record)
        {
            return string.Equals("ALERT", record.MessageMode, System.StringComparison.OrdinalIgnoreCase);
        }

        private bool IsAlive(MCRecordData record)
        {
            // Expiration is stored as Unix milliseconds and compared with the injected clock; for
            // example, a timestamp one second before UtcNow makes the record dead. The "DELETED"
            // check is case-sensitive, unlike the "ALERT" mode check.
            return record.MessageState != null && 
                   record.MessageState != "DELETED" &&
                   System.DateTimeOffset.FromUnixTimeMilliseconds(record.MessageExpirationTimeStamp) > _clock.UtcNow;
        }

        private static bool IsMessageViewable(MCRecordData record)
        {
            return record.MessageViewableState;
        }

        private IMessageModel Convert(MCRecordData record)
        {
            var sharedScript = _scriptStorage.GetBridgeScript(BridgeVersion);
            var content = _contentStorage.GetContent(record.MessageId, record.MessageContentVersion);
            var messageId = _evaluator.Initialize(record);
            return new MessageModel(messageId, sharedScript, content, _nativeBridge);
        }
    }
}
