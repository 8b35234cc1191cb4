/*
 * Routes typed command messages to handler methods and runs the scheduled NCP tasks for a host
 * product. Each message goes through SendCommand, which finds a handler by the message's Guid Id,
 * runs it and turns any exception into a Result = false reply. Handlers call the data manager,
 * storage, stats reporter or product callback, and block on async work with the configured client
 * timeout and one shared cancellation token. Start must run before messages that depend on the
 * data manager, SPOC registration or event subscriptions; Stop undoes them and cancels the token.
 * Message saves and updates feed back in as events that reschedule or show the next alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Oxygen.Spoc;
using Dalrotia.Oxygen.StatReporter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using DryIocAttributes;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.JSInterpreter;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Dalrotia.Oxygen.MtsClient.Model;

namespace Dalrotia.Oxygen.Ncp
{
    [ExportEx(typeof(INcpService))]
    public class NcpService : INcpService
    {
        public event EventHandler<MessageUpdatedEventArgs> MessageUpdated;
        /// <summary>
        /// Channel number passed to every SPOC registration made in Start.
        /// </summary>
        const int MtsSpocChannel = 100;

        /// <summary>
        /// Maps each message Id to its handler; filled once by InitHandlers in the constructor,
        /// where a repeated Id would overwrite the earlier entry.
        /// </summary>
        private readonly Dictionary<Guid, Func<MessageBase, MessageBase>> _handlers =
            new Dictionary<Guid, Func<MessageBase, MessageBase>>();

        /// <summary>
        /// Read from the configuration on every use rather than cached.
        /// </summary>
        private ILogger Logger => _config.Logger;
        /// <summary>
        /// Created once in the constructor and never replaced, so after Stop cancels it,
        /// cancellation stays in force for this instance.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly IOxygenConfiguration _config;

        /// <summary>
        /// Registration handles returned by the SPOC client, kept so Stop can unregister each one.
        /// </summary>
        private readonly List<int>
            _spocRegistration = new List<int>();

        private readonly INcpDataManager _ncpDataManager;
        private readonly ISpocClient _spocClient;
        private readonly IStatsReporter _statsReporter;
        private readonly INcpProductCallback _callback;
        private readonly INcpStorage _ncpStorage;

        public NcpService(IOxygenConfiguration config
            , ISpocClient spoc
            , INcpProductCallback callback
            , INcpStorage ncpStorage
            , IStatsReporter statsReporter
            , INcpDataManager dataManager)
        {
            _config = config;
            _spocClient = spoc;
            _statsReporter = statsReporter;
            _callback = callback;
            _ncpStorage = ncpStorage;
            _ncpDataManager = dataManager;
            InitHandlers();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public void Dispose() => Stop();

        /// <summary>
        /// Order matters: the data manager is started before its events are subscribed, and
        /// ClearExecutionState runs before ScheduleNextMessage because scheduling is skipped while
        /// the stored execution-running flag is still set.
        /// </summary>
        public void Start()
        {
            var endpointId = _config.EndpointId;
            // Throws before any registration or subscription when the endpoint id is null or
            // empty.
            Guard.NotNullOrEmpty(endpointId, nameof(endpointId));
            _ncpDataManager.Start();
            _ncpDataManager.MessageUpdated += OnMessageUpdated;
            _ncpStorage.MCRecord.MessageSaved += OnMessageSaved;
            Logger.Debug("registering spoc with {EndpointId}", endpointId);
            _spocRegistration.Add(
                _spocClient.Register(OnSpocEvent, endpointId, MtsSpocChannel)
            );
            ClearExecutionState();
            ScheduleNextMessage();
        }

        /// <summary>
        /// Also reached through Dispose; clearing the registration list after unregistering keeps a
        /// second Stop from unregistering the same handles again.
        /// </summary>
        public void Stop()
        {
            _cancellationTokenSource?.Cancel();
            foreach (var registration in _spocRegistration)
            {
                _spocClient.Unregister(registration);
            }

            _spocRegistration.Clear();
            _ncpDataManager.MessageUpdated -= OnMessageUpdated;
            _ncpDataManager.Stop();
            _ncpStorage.MCRecord.MessageSaved -= OnMessageSaved;
        }

        /// <summary>
        /// Returns the handler's reply cast to MessageBase&lt;T&gt;; unknown ids, exceptions and
        /// failed casts all come back as a new MessageBase&lt;T&gt; with Result = false and no
        /// payload.
        /// </summary>
        public MessageBase<T> SendCommand<T>(MessageBase args)
        {
            // A NullReferenceException counts as cancellation only once the service token has been
            // cancelled; otherwise it is logged as an error like any other exception.
            bool IsOperationCancelledException(Exception ex) =>
                ex is OperationCanceledException ||
                ex is AggregateException agg && agg.InnerExceptions.Any(r => r is OperationCanceledException) ||
                ex is NullReferenceException && _cancellationTokenSource.IsCancellationRequested;

            try
            {
                if (_handlers.TryGetValue(args.Id, out var handler))
                {
                    Logger.Debug("Processing Message {MessageName}", args.Name);
                    // The caller's T must match the handler's reply type: calling SendCommand<Nil>
                    // with an ExecuteScriptMessage gets a MessageBase<Status>, the cast throws
                    // InvalidCastException, and the general catch answers Result = false.
                    return (MessageBase<T>)handler(args);
                }

                Logger.Warning("Message {MessageName} not supported", args.Name);
                return new MessageBase<T> { Result = false };
            }
            catch (Exception ex) when (IsOperationCancelledException(ex))
            {
                Logger.Warning(ex, "Operation cancelled while handling message {@MessageBase}", args);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception handling message {@MessageBase}", args);
            }

            return new MessageBase<T> { Result = false };
        }

        /// <summary>
        /// Every handler receives the MessageBase and casts it to its own message type, so a
        /// message whose Id is registered here must be of that type.
        /// </summary>
        private void InitHandlers()
        {
            _handlers[ExecuteTaskMessage.MessageId] = OnExecuteTask;
            _handlers[DownloadMessage.MessageId] = OnDownloadMessage;
            _handlers[GetEvaluatorMessage.MessageId] = OnGetEvaluator;
            _handlers[GetMCRecordMessage.MessageId] = OnGetMCRecord;
            _handlers[GetMCRecordExtensionMessage.MessageId] = OnGetMCRecordExtension;
            _handlers[GetMessageList.MessageId] = OnGetMessageList;
            _handlers[GetMtsMessages.MessageId] = OnGetMtsMessages;
            _handlers[GetResourcesMessage.MessageId] = OnGetResources;
            _handlers[NcpServerCallMessage.MessageId] = OnNCPServerCall;
            _handlers[PerformNcpServerCallMessage.MessageId] = OnPerformNcpServerCall;
            _handlers[CaptureProductEventCommand.MessageId] = OnCaptureProductEvent;
            _handlers[SaveMessage.MessageId] = OnSaveMessage;
            _handlers[UpdateMessage.MessageId] = OnUpdateMessage;
            _handlers[StatReporterMessage.MessageId] = OnStatReporterEvent;
            _handlers[GetPlatformBridgeMessage.MessageId] = OnGetPlatformBridge;
            _handlers[UpdateLocalStateMessage.MessageId] = OnUpdateLocalState;
            _handlers[ExecuteImmediatelyCommand.MessageId] = OnExecuteImmediately;
            _handlers[NetworkStatusChangeMessage.MessageId] = OnNetworkStatusChanged;
            _handlers[ExecuteScriptMessage.MessageId] = OnExecuteScript;
            _handlers[ApplyExperimentMessage.MessageId] = OnApplyExperiment;
        }

        private MessageBase OnNetworkStatusChanged(MessageBase args)
        {
            var message = (NetworkStatusChangeMessage)args;
            Logger.Information("NcpService: OnNetworkStatusChanged : Connected = {Connected}", message.IsConnected);
            _spocClient.NotifyConnectivityChanged(message.IsConnected);
            return new MessageBase<Nil> { Result = true };
        }

        /// <summary>
        /// Saves the CPE timestamps before the notification is forwarded, and returns the
        /// callback's reply as-is, so Result is whatever the product callback reports.
        /// </summary>
        private MessageBase OnExecuteImmediately(MessageBase args)
        {
            var message = (ExecuteImmediatelyCommand)args;
            Logger.Information("OnExecuteImmediately: Forwarding the DisplayNotificationMessage to Spotlight for message id: {MessageID}", message.NcpMessageId);

            // May be null; UpdateMcRecordExtension and TryExtractProperty both accept a null
            // payload and then do nothing.
            var payload = GetCaptureProductEventPayload(message.NcpMessageId);
            UpdateMcRecordExtension(message.NcpMessageId, payload);

            var displayNotificationMessage = new DisplayNotificationMessage
            {
                MtsMessageID = message.NcpMessageId,
                IsEventBasedMessage = true,
                MessageCategory = GetMessageCategory(message.NcpMessageId)
            };

            if (this.TryExtractProperty(payload, "event_name", out string eventName))
            {
                displayNotificationMessage.EventName = eventName;
            }

            return _callback.SendCommand<Nil>(displayNotificationMessage);
        }

        /// <summary>
        /// Returns null when the record body is null, the body is not valid JSON, the path is
        /// missing or the token at the path is not an object; a null record also lands in the catch
        /// through the property access.
        /// </summary>
        private JObject GetCaptureProductEventPayload(string messageId)
        {
            try
            {
                var messageBody = _ncpStorage.MCRecord.GetMCRecord(messageId);
                if (messageBody.MessageBody == null)
                {
                    Logger.Debug("messageBody for {MessageId} is null", messageId);
                    return null;
                }

                Logger.Debug("MessageBody = {MessageBody}", messageBody.MessageBody);

                //messageBody -> personalization.payloadPSNQueryResult[0].payload
                return JObject.Parse(messageBody.MessageBody).SelectToken("personalization.payloadPSNQueryResult[0].payload") as JObject;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to extract product event payload");
                return null;
            }
        }

        /// <summary>
        /// The name is passed to SelectToken, so it may be a JSON path as well as a plain property
        /// name; a missing token or a failed conversion to T both return false with result left at
        /// its default.
        /// </summary>
        private bool TryExtractProperty<T>(JObject payload, string parameterName, out T result)
        {
            result = default;

            if (payload == null)
            {
                Logger.Debug("Provided payload is null");
                return false;
            }

            try
            {
                var resultToken = payload.SelectToken(parameterName);

                if (resultToken == null)
                {
                    Logger.Debug("Failed to extract parameter: {ParameterName}", parameterName);
                    return false;
                }

                // Value<T> converts the token, so a value of the wrong shape for T throws and is
                // answered false by the catch.
                result = resultToken.Value<T>();
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to extract parameter: {ParameterName}", parameterName);
                return false;
            }
        }

        /// <summary>
        /// Does nothing unless the payload holds a timestamp that converts to DateTime; otherwise
        /// stores that timestamp and the current UTC time together.
        /// </summary>
        private void UpdateMcRecordExtension(string messageId, JObject payload)
        {
            // The "O" round-trip format writes ISO 8601 with fractional seconds and keeps the
            // DateTime kind, so both stored strings can be parsed back exactly.
            string ToIsoString(DateTime dateTime) => dateTime.ToString("O");

            if (!this.TryExtractProperty(payload, "internal_cpe_sent_timestamp", out DateTime cpeDbTimestamp))
            {
                Logger.Debug("Failed to extract timestamp, not updating the record");
                return;
            }

            Logger.Debug("CPE Timestamp : {Timestamp:O}", cpeDbTimestamp);

            _ncpStorage.MCRecord.SaveTimestamps(messageId, ToIsoString(cpeDbTimestamp), ToIsoString(DateTime.UtcNow));
        }

        private MessageBase OnExecuteScript(MessageBase args)
        {
            var message = (ExecuteScriptMessage)args;
            Logger.Information("OnExecuteScript for {MessageId}", message.NcpMessageId);
            var task = _ncpDataManager.ExecuteScriptAsync(message);
            // Task.Wait(int, CancellationToken) returns false on timeout and does not throw, so a
            // timeout is answered with Result = false. It throws AggregateException if the task
            // faulted, and OperationCanceledException if the service token is cancelled first.
            if (!task.Wait((int)_config.ClientTimeout.TotalMilliseconds, _cancellationTokenSource.Token))
                return new MessageBase<Status> { Result = false };
            // task.Result is read only after the wait reports completion, so it does not block
            // here.
            return new MessageBase<Status> { Result = true, Payload = task.Result };
        }

        /// <summary>
        /// A disabled experiment is still answered Result = true; only enabled ones are stored
        /// against their message id.
        /// </summary>
        private MessageBase OnApplyExperiment(MessageBase args)
        {
            var message = (ApplyExperimentMessage)args;
            if (!message.Experiment.Enabled)
            {
                Logger.Debug("Experiment {Name} not enabled, ignoring", message.Experiment.Name);
                return new MessageBase<Nil> { Result = true };
            }

            Logger.Debug("Saving experiment {Name} for message {Id}", message.Experiment.Name,
                message.Experiment.MessageId);
            _ncpStorage.MCRecord.SaveExperiment(message.Experiment.MessageId, message.Experiment.Name);
            return new MessageBase<Nil> { Result = true };
        }

        /// <summary>
        /// Result carries the data manager's boolean outcome directly.
        /// </summary>
        private MessageBase OnUpdateLocalState(MessageBase args)
        {
            var message = (UpdateLocalStateMessage)args;
            return new MessageBase<Nil> { Result = _ncpDataManager.UpdateLocalMessageState(message)};
        }

        private MessageBase OnDownloadMessage(MessageBase args)
        {
            var message = (DownloadMessage)args;
            var task = _ncpDataManager.DownloadMessage(message);
            // On timeout the wait returns false and the handler answers Result = false; cancellation
            // of the service token also ends the wait early.
            if (!task.Wait((int)_config.ClientTimeout.TotalMilliseconds, _cancellationTokenSource.Token))
                return new MessageBase<Nil> { Result = false };
            // Reached only when the download finished in time; Result is the download task's own
            // boolean.
            return new MessageBase<Nil> { Result = task.Result };
        }


        /// <summary>
        /// Result is false both when the name and version are not found and when the lookup returns
        /// null.
        /// </summary>
        private MessageBase OnGetEvaluator(MessageBase args)
        {
            var message = (GetEvaluatorMessage)args;
            IEvaluatorStorage storage = _ncpStorage.EvaluatorStorage;

            if (!storage.Exists(message.EvaluatorName, message.EvaluatorVersion))
            {
                Logger.Warning(
                    "Evaluator {EvaluatorName} version {EvaluatorVersion} does not exist",
                    message.EvaluatorName, message.EvaluatorVersion);
                return new MessageBase<IFileStorage> { Result = false };
            }

            var evaluator = storage.GetEvaluator(message.EvaluatorName, message.EvaluatorVersion);

            return new MessageBase<IFileStorage> { Result = evaluator != null, Payload = evaluator };
        }

        /// <summary>
        /// Result is true exactly when the storage returns a record; the same pattern is used for
        /// the extension and list lookups below.
        /// </summary>
        private MessageBase OnGetMCRecord(MessageBase args)
        {
            MessageBase<MCRecordData> response =
                new MessageBase<MCRecordData> { Result = false };
            var message = (GetMCRecordMessage)args;
            var result = _ncpStorage.MCRecord.GetMCRecord(message.NCPMessageId);

            if (result == null)
            {
                return response;
            }

            response.Result = true;
            response.Payload = result;
            return response;
        }

        private MessageBase OnGetMCRecordExtension(MessageBase args)
        {
            MessageBase<MCRecordExtension> response =
                new MessageBase<MCRecordExtension>() { Result = false };
            var message = (GetMCRecordExtensionMessage)args;
            var result = _ncpStorage.MCRecord.GetMCRecordExtension(message.NCPMessageId);

            if (result == null)
            {
                return response;
            }

            response.Result = true;
            response.Payload = result;
            return response;
        }

        private MessageBase OnGetMessageList(MessageBase args)
        {
            MessageBase<List<MCRecordData>> response =
                new MessageBase<List<MCRecordData>> { Result = false };
            var message = (GetMessageList)args;

            var result = _ncpStorage.MCRecord.FindMCRecordList(message.Query);
            if (result == null)
            {
                return response;
            }

            response.Result = true;
            response.Payload = result;
            return response;
        }

        /// <summary>
        /// A non-empty NcpMessageId returns a one-item list or, if that message is missing, null
        /// with Result = false; a null or empty id returns the whole store.
        /// </summary>
        private MessageBase OnGetMtsMessages(MessageBase args)
        {
            MessageBase<MessageList> response = new MessageBase<MessageList>() { Result = false };
            var message = (GetMtsMessages)args;

            var mtsStorage = _ncpStorage.MessageStore;
            MessageList result = null;
            if (!String.IsNullOrEmpty(message.NcpMessageId))
            {
                var singleMessage = mtsStorage.GetMessage(message.NcpMessageId);
                if (singleMessage != null)
                {
                    result = new MessageList()
                    {
                        Messages = new List<Message>() { singleMessage }
                    };
                }
            }
            else
            {
                result = mtsStorage.GetMessages();
            }

            response.Result = result != null;
            response.Payload = result;
            return response;
        }

        /// <summary>
        /// The compatibility check runs first, so an incompatible or absent bridge gives Result =
        /// false without calling GetBridge.
        /// </summary>
        private MessageBase OnGetPlatformBridge(MessageBase args)
        {
            MessageBase<IFileStorage> response = new MessageBase<IFileStorage>() { Result = false };
            var message = (GetPlatformBridgeMessage)args;
            var bridgeFileStorage = _ncpStorage.BridgeStorage;

            if (!bridgeFileStorage.IsCompatibleBridgePresent(message.BridgeVersion))
                return response;

            var bridge = bridgeFileStorage.GetBridge();
            response.Result = bridge != null;
            response.Payload = bridge;
            return response;
        }

        /// <summary>
        /// The resource is found by the campaign id from the message's MC record together with the
        /// message id and version.
        /// </summary>
        private MessageBase OnGetResources(MessageBase args)
        {
            MessageBase<IFileStorage> response = new MessageBase<IFileStorage>() { Result = false };
            var message = (GetResourcesMessage)args;
            var mcRecord = _ncpStorage.MCRecord.GetMCRecord(message.NcpMessageId);
            var resource = _ncpStorage.ResourceStorage.GetResource(mcRecord.MessageCampaignId,
                message.NcpMessageId, message.NcpMessageVersion);
            response.Result = resource != null;
            response.Payload = resource;
            return response;
        }

        /// <summary>
        /// Result = true is returned once the wait ends, whether the call finished or the timeout
        /// passed.
        /// </summary>
        private MessageBase OnNCPServerCall(MessageBase args)
        {
            var message = (NcpServerCallMessage)args;
            var task = _ncpDataManager.CallNcpServer(message);
            task.Wait((int)_config.ClientTimeout.TotalMilliseconds, _cancellationTokenSource.Token);
            return new MessageBase<Nil> { Result = true };
        }

        /// <summary>
        /// Waits with no timeout, only the service token, so this handler blocks until the server
        /// call ends or Stop cancels; a faulted task throws AggregateException from Wait and
        /// SendCommand answers Result = false.
        /// </summary>
        private MessageBase OnPerformNcpServerCall(MessageBase args)
        {
            var message = (PerformNcpServerCallMessage)args;
            var task = _ncpDataManager.CallNcpServerForResult(message);
            task.Wait(_cancellationTokenSource.Token);
            return new MessageBase<PerformNcpServerCallResponse>
                { Result = true, Payload = task.Result };
        }

        /// <summary>
        /// Like OnPerformNcpServerCall, this waits without a timeout and returns the task's
        /// ProductEventResponse once it completes.
        /// </summary>
        private MessageBase OnCaptureProductEvent(MessageBase args)
        {
            var message = (CaptureProductEventCommand)args;
            var task = _ncpDataManager.CaptureProductEvent(message);
            task.Wait(_cancellationTokenSource.Token);
            return new MessageBase<ProductEventResponse>
                { Result = true, Payload = task.Result };
        }
        
        /// <summary>
        /// Both null checks throw NcpException, which SendCommand logs and turns into Result =
        /// false.
        /// </summary>
        private MessageBase OnSaveMessage(MessageBase args)
        {
            var message = (SaveMessage)args;

            if (message.Data == null)
            {
                throw new NcpException("Save Message args is null");
            }

            if (_ncpStorage.MCRecord == null)
            {
                throw new NcpException(nameof(_ncpStorage.MCRecord) + " is null");
            }

            _ncpStorage.MCRecord?.SaveMCRecord(message.Data);
            return new MessageBase<Nil> { Result = true };
        }

        /// <summary>
        /// Result = true whether the update finished or the timeout passed; only a fault or
        /// cancellation changes the reply through SendCommand.
        /// </summary>
        private MessageBase OnUpdateMessage(MessageBase args)
        {
            var message = (UpdateMessage)args;
            _ncpDataManager.UpdateMessage(message)
                .Wait((int)_config.ClientTimeout.TotalMilliseconds, _cancellationTokenSource.Token);
            return new MessageBase<Nil> { Result = true };
        }

        private MessageBase OnStatReporterEvent(MessageBase args)
        {
            var message = (StatReporterMessage)args;

            // Thrown outside the local try, so SendCommand's catch handles it; the reply is Result
            // = false either way.
            if (message.Params == null)
                throw new NcpException("Stat Reporter args is null");

            try
            {
                var task = _statsReporter.PingAsync(message.Params, saveOnFailure: true);
                // A timeout is logged like a false result, without reading task.Result; the
                // handler still returns Result = true, and only an exception gives false.
                if (!task.Wait((int)_config.ClientTimeout.TotalMilliseconds, _cancellationTokenSource.Token) || !task.Result)
                {
                    Logger.Error("StatReporter.PingAsync async failed. queueing ping data for retry");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "IStatReporter.PingAsync exception handler");
                return new MessageBase<Nil> {Result = false};
            }

            return new MessageBase<Nil> { Result = true };
        }

        /// <summary>
        /// Every case returns Result = true once its helper returns; helpers that throw, such as
        /// DisplayNotification or the periodic sync, end in SendCommand's catch and Result = false.
        /// </summary>
        private MessageBase OnExecuteTask(MessageBase args)
        {
            var message = (ExecuteTaskMessage)args;

            // Null when either ScheduleTaskData or its Type is null, so both cases reach the error
            // reply below.
            var scheduleType = message.ScheduleTaskData?.Type;

            if (scheduleType == null)
            {
                Logger.Error("ExecuteTask called with null task data");
                return new MessageBase<Nil> { Result = false };
            }

            switch (scheduleType.Value)
            {
                case ScheduleTaskData.ScheduleType.AlertDisplay:
                {
                    Logger.Debug("Handling ScheduleType.AlertDisplay task");
                    DisplayNotification(message.ScheduleTaskData);
                    return new MessageBase<Nil> { Result = true };
                }

                case ScheduleTaskData.ScheduleType.MessageSync:
                {
                    Logger.Debug("Handling ScheduleType.MessageSync task");
                    SyncDownMessagesForPeriodicSync();
                    return new MessageBase<Nil> { Result = true };
                }

                case ScheduleTaskData.ScheduleType.Purge:
                {
                    Logger.Debug("Handling ScheduleType.Purge task");
                    PurgeExpiredDbRecords();
                    return new MessageBase<Nil> { Result = true };
                }

                case ScheduleTaskData.ScheduleType.StatsRun:
                {
                    Logger.Debug("Handling ScheduleType.StatsRun task");
                    FlushStatsReporterQueue();
                    return new MessageBase<Nil> { Result = true };
                }

                case ScheduleTaskData.ScheduleType.NcpTelemetry:
                {
                    Logger.Debug("Handling ScheduleType.NcpTelemetry task");
                    FlushNcpTelemetryQueue();
                    return new MessageBase<Nil> { Result = true };
                }
                default:
                    Logger.Error("ExecuteTask called with Unexpected Type {Type}", message.ScheduleTaskData?.Type);
                    return new MessageBase<Nil> { Result = false };
            }
        }

        /// <summary>
        /// Runs synchronously with no timeout or token.
        /// </summary>
        private void FlushStatsReporterQueue()
        {
            _statsReporter.FlushRetryCache();
        }

        /// <summary>
        /// The wait's timeout outcome is not checked; the task may still be running when this
        /// returns.
        /// </summary>
        private void FlushNcpTelemetryQueue()
        {
            _ncpDataManager.FlushServerRetries()
                .Wait((int)_config.ClientTimeout.TotalMilliseconds, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Failures are logged and swallowed, so a purge task always replies Result = true.
        /// </summary>
        private void PurgeExpiredDbRecords()
        {
            try
            {
                Logger.Information("Purging expired DB records");
                // The two cleanup flags are combined so one call does both.
                _ncpDataManager.CleanupStorage(CleanupMethod.PurgeExpired | CleanupMethod.CleanOrphanedFiles);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to purge expired DB records");
            }
        }

        /// <summary>
        /// Throws NcpException when the payload gives no message id or the MC record does not
        /// exist; script messages are executed instead of displayed.
        /// </summary>
        private void DisplayNotification(ScheduleTaskData taskData)
        {
            SchedulerData scheduleData =
                JsonConvert.DeserializeObject<SchedulerData>(taskData?.Payload ?? string.Empty);

            var messageId = scheduleData?.MessageId;
            if (string.IsNullOrEmpty(messageId))
            {
                Logger.Warning("missing message id, nothing to display, ignoring");
                throw new NcpException("mtsMesageId null or empty");
            }

            var mcRecord = _ncpStorage.MCRecord;
            Guard.NotNull(mcRecord, nameof(mcRecord));

            if (!mcRecord.Exists(messageId))
            {
                Logger.Warning("MCRecord for message id: {MessageID} not found in ncpStorage", messageId);
                throw new NcpException("Given message record was not found", "Requested Message Id: " + messageId);
            }

            if (_ncpDataManager.IsScriptMessage(messageId))
            {
                Logger.Information("{Func}: MTS Message {Id} is a script message, executing MC record instead of showing notification", nameof(DisplayNotification), messageId);
                // The execution task is discarded and not awaited, so DisplayNotification returns
                // before the script finishes and this method never sees its faults.
                _ = _ncpDataManager.ExecuteMCRecordAsync(messageId);
                return;
            }

            Logger.Information("Forwarding the DisplayNotificationMessage to Spotlight for message id: {MessageID}",
                messageId);

            // The callback's reply is not inspected.
            _callback.SendCommand<Nil>(new DisplayNotificationMessage { MtsMessageID = messageId });
        }

        /// <summary>
        /// Invoked by the SPOC client for each event on the registered channel; being async void,
        /// any exception escaping here would not reach the caller, so the sync is wrapped to log
        /// failures instead.
        /// </summary>
        private async void OnSpocEvent(string entity, int channel, int cookie, string optionalPayload)
        {
            Logger.Information("Spoc Event occured for {Entity} {Channel}", entity, channel);
            try
            {
                // The event's entity is used as the entity id for the sync.
                await SyncDownMessages(entity, SynchronizationRequestSource.SpocEvent);
            }
            catch (Exception e)
            {
                Logger.Warning(e, "Failed to sync MTS messages");
            }
        }

        /// <summary>
        /// Uses the configured endpoint id; if the timeout passes, the method returns while the
        /// sync task keeps running.
        /// </summary>
        private void SyncDownMessagesForPeriodicSync()
        {
            Task task = SyncDownMessages(_config.EndpointId, SynchronizationRequestSource.EndpointIdSync);
            // Throws OperationCanceledException if the service token is cancelled, which
            // SendCommand reports as a cancelled operation.
            task.Wait((int)_config.ClientTimeout.TotalMilliseconds,
                _cancellationTokenSource.Token);
            if (task.IsCanceled)
            {
                throw new NcpException("Task Canceled when trying to SyncDown Messages for entity " +
                                       _config.EndpointId);
            }
        }

        private async Task SyncDownMessages(string entityId, SynchronizationRequestSource requestSource)
        {
            await _ncpDataManager.SynchronizeMessagesTrackedAsync(entityId, requestSource);
        }

        /// <summary>
        /// Failures only log a warning, so Start still goes on to schedule and finish.
        /// </summary>
        private void ClearExecutionState()
        {
            try
            {
                _ncpStorage.SchedulerRecord.ClearExecutionRunning();
            }
            catch (Exception e)
            {
                Logger.Warning(e, "Clear Execution State failed");
            }
        }

        /// <summary>
        /// A scheduled alert task is sent every time: enabled with the stored due time and payload
        /// when scheduler data exists and no execution is running, otherwise sent disabled with no
        /// payload.
        /// </summary>
        private void ScheduleNextMessage()
        {
            try
            {
                var messageData = _ncpStorage?.SchedulerRecord?.SchedulerData;
                ScheduleTaskMessage alertTask = new ScheduleTaskMessage
                {
                    IsEnabled = false,
                    ScheduleTaskData = new ScheduleTaskData
                    {
                        Type = ScheduleTaskData.ScheduleType.AlertDisplay
                    }
                };

                // Compares with false, so the task is enabled only when SchedulerRecord is present
                // and its flag is clear.
                if (messageData != null && _ncpStorage.SchedulerRecord.IsExecutionRunning == false)
                {
                    alertTask.DueTime = messageData.MessageDueTime;
                    alertTask.IsEnabled = true;
                    // DisplayNotification later deserializes this payload as SchedulerData, so
                    // this string form must stay readable as that type.
                    alertTask.ScheduleTaskData.Payload = messageData.ToString();
                    Logger.Debug("Scheduling {ScheduleData}", messageData);
                }
                else
                {
                    Logger.Debug("No message to display, disabling alert scheduled task, IsExecutingRunning = {ExecutingRunning}",
                        _ncpStorage?.SchedulerRecord?.IsExecutionRunning);
                }

                // Any exception from building or sending the task is logged as a warning and not
                // rethrown.
                _callback.SendCommand<Nil>(alertTask);
            }
            catch (Exception e)
            {
                Logger.Warning(e, "Schedule next message failed");
            }
        }

        /// <summary>
        /// Returns the record's MessageCategory, or "Unknown" when the storage, record or category
        /// is missing or empty, or when the lookup throws.
        /// </summary>
        private string GetMessageCategory(string messageId)
        {
            string category = "Unknown";
            try
            {
                // Optional fields - Message Category
                var retMessageCategory = _ncpStorage?.MCRecord?.GetMCRecord(messageId)?.MessageCategory;
                if (string.IsNullOrEmpty(retMessageCategory))
                {
                    Logger.Warning("Message {Id} unknown category", messageId);
                    return category;
                }

                Logger.Debug("Message {Id} Category {Category}", messageId, retMessageCategory);
                return retMessageCategory;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to get message category for EBM message");
            }

            return category;
        }
        
        /// <summary>
        /// Each saved MC record triggers a fresh scheduling pass, so the scheduled alert follows
        /// the stored scheduler data.
        /// </summary>
        private void OnMessageSaved(object s, MessageSavedEventArgs e)
        {
            Logger.Debug("Message {MessageId} was saved, scheduling next message", e.Message?.MessageId);
            ScheduleNextMessage();
        }

        /// <summary>
        /// The update is always re-raised to this service's subscribers with the original sender
        /// first; an inline notification is shown only when the ShowNcpAlertInline setting, which
        /// defaults to false, is on.
        /// </summary>
        private void OnMessageUpdated(object s, MessageUpdatedEventArgs e)
        {
            MessageUpdated?.Invoke(s, e);

            if (_config.GetConfig(OxygenConfigNames.ShowNcpAlertInline, false))
            {
                var record = _ncpStorage.SchedulerRecord;
                var alertTask = record?.SchedulerData;
                // Mirrors the check in ScheduleNextMessage: scheduler data must exist and no
                // execution may be running.
                if (record != null && alertTask != null && !record.IsExecutionRunning)
                {
                    Logger.Information("Showing notification - {AlertTask}", alertTask);
                    // Not wrapped in a try, so an NcpException from DisplayNotification propagates
                    // to the code that raised MessageUpdated.
                    DisplayNotification(new ScheduleTaskData { Payload = alertTask.ToString() });
                }
            }
            else
            {
                Logger.Debug("Not showing notification inline as this setting is disabled");
            }
        }
    }
}
