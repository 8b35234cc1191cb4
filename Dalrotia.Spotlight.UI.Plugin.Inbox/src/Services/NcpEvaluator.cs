/*
 * Keeps one JavaScript evaluator context per message and runs named evaluator functions in it.
 * Initialize builds metadata from the record, starts context creation on a thread-pool thread and
 * returns the message id at once. The creation task is stored in a concurrent map keyed by that
 * id. ExecuteAsync looks the task up, awaits it, invokes the named function and deserializes the
 * last completion result from JSON. A call for an id whose task is not yet stored fails with
 * InvalidOperationException.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Dalrotia.Oxygen.JSInterpreter;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Oxygen.Ncp.Evaluator;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;
using DryIocAttributes;
using Newtonsoft.Json;
using INcpEvaluator = Dalrotia.Spotlight.UI.Plugin.Ncp.Services.INcpEvaluator;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Services
{
    /// <summary>
    /// Transient reuse gives each resolution its own instance and its own context map.
    /// </summary>
    [TransientReuse]
    [ExportEx(typeof(INcpEvaluator))]
    internal sealed class NcpEvaluator : INcpEvaluator
    {
        private readonly ConcurrentDictionary<MessageId, Task<IScriptContext>> _contextMap =
            new ConcurrentDictionary<MessageId, Task<IScriptContext>>();

        private readonly IScriptContextFactory _contextFactory;
        private readonly IScriptStorage _scriptStorage;
        private readonly INativeBridge _nativeBridge;
        private readonly ITaskRunner _taskRunner;
        private readonly DisplayContext _context;

        public NcpEvaluator(
            IScriptContextFactory contextFactory,
            IScriptStorage scriptStorage,
            INativeBridge nativeBridge,
            ITaskRunner taskRunner,
            DisplayContext context)
        {
            _contextFactory = contextFactory;
            _scriptStorage = scriptStorage;
            _nativeBridge = nativeBridge;
            _taskRunner = taskRunner;
            _context = context;
        }

        public MessageId Initialize(MCRecordData record)
        {
            var id = MessageId.From(record);

            // The platform bridge version is fixed at 1 for every record.
            var metadata = new EvaluatorMetadata
            {
                PlatformBridgeVersion = 1,
                EvaluatorName = record.MessageEvaluatorName,
                EvaluatorVersion = record.MessageEvaluatorVersion,
            };

            _taskRunner.StartOnThreadPoolThread(() => Initialize(id, metadata));

            return id;
        }

        public async Task<T> ExecuteAsync<T>(MessageId messageId, EvaluatorScript script)
        {
            IScriptContext context = await GetContext(messageId);
            await context.Invoke(script.Name, script.Args);
            // The completion result is cast to string, so the invoked function must leave a JSON
            // string as its last result.
            return JsonConvert.DeserializeObject<T>((string)context.GetLastCompletionResults());
        }

        private Task<IScriptContext> GetContext(MessageId messageId) =>
            _contextMap.TryGetValue(messageId, out Task<IScriptContext> context)
                ? context
                : Task.FromException<IScriptContext>(new System.InvalidOperationException("No corresponding evaluator"));

        private void Initialize(MessageId messageId, IEvaluatorMetadata metadata)
        {
            Task<IScriptContext> task = Initialize(messageId.Id, metadata);
            // The task is stored while creation may still be running, so callers wait on it.
            // TryAdd keeps the first task when the same id is initialized twice.
            _contextMap.TryAdd(messageId, task);
        }

        private async Task<IScriptContext> Initialize(string messageId, IEvaluatorMetadata metadata)
        {
            // Load canonized scripts
            string bridgeScript = _scriptStorage.GetBridgeScript(metadata.PlatformBridgeVersion);
            string evaluatorScript = _scriptStorage.GetEvaluatorScript(metadata.EvaluatorName, metadata.EvaluatorVersion);

            // Evaluate scripts
            _nativeBridge.SetDisplayContext(_context);
            // The bridge is set to this display context and message before it is handed to the
            // scripts.
            _nativeBridge.SetMessageId(messageId);

            string contextScript = NcpEvaluatorSupport.CreateSetMessageIdScript(messageId, _context.ToString().ToUpper());
            // The bridge is exposed to script as the global NCP. The scripts load in this order:
            // the bridge script, the message-id setup script, then the evaluator script.
            IScriptContext context = await _contextFactory.CreateContext(
                new[] { ("NCP", (object)_nativeBridge) },
                new[] { bridgeScript, contextScript, evaluatorScript },
                System.Threading.CancellationToken.None);

            // The context that is returned and cached is the result of invoking the Evaluator
            // function, not the context created above.
            return await context.Invoke("Evaluator");
        }

        private sealed class EvaluatorMetadata : IEvaluatorMetadata
        {
            public int PlatformBridgeVersion { get; set; }

            public string EvaluatorName { get; set; }

            public int EvaluatorVersion { get; set; }
        }
    }
}
