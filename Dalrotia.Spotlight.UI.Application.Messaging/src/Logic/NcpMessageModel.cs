/*
 * Runs one in-product message. It loads the message record, builds a script context from a
 * platform bridge script and the record's evaluator script, and starts the evaluator. While the
 * evaluator runs, alert calls arrive as events from the alert API handler, and the model turns
 * them into its own events for the window: position and style changes, display, minimize, close or
 * cancel. Resource data delivered at alert initialization is kept as in-memory streams, and two
 * wait handles let callers wait until the bridge script and the streams exist. ExecuteMessage must
 * run first, because the alert handlers and GetResponseTime read the record and message id it
 * stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.JSInterpreter;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Oxygen.Ncp.Evaluator;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Common.Ncp;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    /// <summary>
    /// Transient reuse gives each resolve a new model with its own streams, flags and script
    /// context, so one instance serves one message.
    /// </summary>
    [ExportEx(typeof(INcpMessageModel))]
    [Reuse(ReuseType.Transient)]
    public class NcpMessageModel : INcpMessageModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpMessageModel>(Component.Ncp);
        /// <summary>
        /// Closing reasons reported as Cancelled instead of Closed; entries are lowercase, and the
        /// incoming reason is lowercased before lookup.
        /// </summary>
        private static readonly HashSet<string> CancelReasons = new HashSet<string> {"postpone", "abort", "deactivate"};
        private readonly INcpProductCallback _productCallback;
        private readonly IScriptContextFactory _scriptContextFactory;
        private readonly INativeBridge _nativeBridge;
        /// <summary>
        /// Maps resource names to streams; InitializeAlertHandler fills it, and the first stream
        /// added under a name is the one kept.
        /// </summary>
        private readonly Dictionary<string, Stream> _resourceStreams;
        private readonly IUiThreadDispatcher _dispatcher;
        private readonly IClock _clock;
        private IScriptContext _scriptContext;
        private MCRecordData _mcRecordData;
        private string _messageId;
        private string _platformBridgeScript;
        /// <summary>
        /// _isAlertInitialized, _displayAlertCalled and _closeAlertCalled are reset when
        /// ExecuteMessage starts and set by the alert handlers; they decide whether ExecuteMessage
        /// raises Cancelled and whether OnWindowClosed reschedules.
        /// </summary>
        private bool _isAlertInitialized;
        private int _initializeAlertCallCount;
        private bool _displayAlertCalled;
        private bool _closeAlertCalled;
        /// <summary>
        /// Both handles start unsignaled and are set once and never reset, so after the first set
        /// every later wait returns at once.
        /// </summary>
        private readonly ManualResetEvent _platformBridgeScriptReady = new ManualResetEvent(false);
        private readonly ManualResetEvent _resourceStreamsReady = new ManualResetEvent(false);

        public event EventHandler Cancelled;
        public event EventHandler<CloseAlertEventArgs> Closed;
        public event EventHandler<AlertPositionChangedEventArgs> AlertPositionChanged;
        public event EventHandler<AlertWindowStyleChangedEventArgs> AlertWindowStyleChanged;
        public event EventHandler<DisplayAlertEventArgs> Displayed;
        public event EventHandler<EventArgs> Minimized;

        public string MessageId => _messageId;

        public INativeBridge NativeBridge => _nativeBridge;

        public string PlatformBridgeScript => _platformBridgeScript;

        public IReadOnlyDictionary<string, Stream> ResourceStreams => _resourceStreams;

        /// <summary>
        /// Subscribes the four handler methods to the alert API handler's events, so they can run
        /// as soon as that handler raises them.
        /// </summary>
        public NcpMessageModel(INcpProductCallback productCallback,
            INcpAlertApiHandler alertApiHandler,
            IScriptContextFactory scriptContextFactory, INativeBridge nativeBridge, IUiThreadDispatcher dispatcher, IClock clock)
        {
            _productCallback = productCallback;
            alertApiHandler.InitializeAlertInvoked += InitializeAlertHandler;
            alertApiHandler.CloseAlertInvoked += CloseAlertHandler;
            alertApiHandler.DisplayAlertInvoked += DisplayAlertHandler;
            alertApiHandler.MinimizeAlertInvoked += MinimizeAlertHandler;
            _scriptContextFactory = scriptContextFactory;
            _nativeBridge = nativeBridge;
            _resourceStreams = new Dictionary<string, Stream>();
            _dispatcher = dispatcher;
            _clock = clock;
        }

        public void Dispose()
        {
            foreach (var stream in _resourceStreams)
            {
                stream.Value.Dispose();
            }
        }

        /// <summary>
        /// Resets the per-run flags, fetches the record, builds the script context, then invokes
        /// the Evaluator and executeMCRecord script functions. Exceptions are logged, not thrown.
        /// The finally block raises Cancelled on the UI thread whenever InitializeAlertHandler has
        /// not succeeded by the time the invocations finish. That also covers the early returns for
        /// a missing or expired record and for a context that failed to build.
        /// </summary>
        public async Task ExecuteMessage(string ncpMessageId)
        {
            _isAlertInitialized = false;
            _displayAlertCalled = false;
            _closeAlertCalled = false;
            try
            {
                if (!GetMCRecord(ncpMessageId))
                {
                    _logger.Information("GetMCRecord failed for {Id}", ncpMessageId);
                    return;
                }
                if (!await InitializeScriptContext(ncpMessageId))
                {
                    _logger.Information("InitializeScriptContext failed for message {Id}", ncpMessageId);
                    return;
                }
                await _scriptContext.Invoke("Evaluator");
                // Passes the message id taken from the fetched record, not the method argument.
                await _scriptContext.Invoke("executeMCRecord", _mcRecordData.MessageId);
            }
            catch (Exception e)
            {
                // Clears the flag even if InitializeAlert already succeeded, so any exception
                // leads to Cancelled in the finally block.
                _isAlertInitialized = false;
                _logger.Error(e, "Failed to execute message with message ID: {MessageId}", ncpMessageId);
            }
            finally
            {
                if (!_isAlertInitialized)
                {
                    _logger.Warning("InitializeAlert not called for Message {MessageId} : init {InitAlert} display {DisplayAlert}", ncpMessageId, _isAlertInitialized, _displayAlertCalled);
                    _dispatcher.Invoke(() => Cancelled?.Invoke(this, EventArgs.Empty));
                }
            }
        }

        public void SetNativeBridgeCallbackInvoker(CallbackInvoker callbackInvoker)
        {
            _nativeBridge.SetCallbackInvoker(callbackInvoker);
        }

        /// <summary>
        /// Waits on a thread-pool thread so the caller can await it; the task completes only after
        /// InitializeScriptContext stores the bridge script, with no timeout.
        /// EnsureResourceStreamsReady works the same way for the resource streams.
        /// </summary>
        public Task EnsurePlatformBridgeScriptReady()
        {
            return Task.Run(() => _platformBridgeScriptReady.WaitOne());
        }

        public Task EnsureResourceStreamsReady()
        {
            return Task.Run(() => _resourceStreamsReady.WaitOne());
        }

        /// <summary>
        /// A window counts as timed out only if it was displayed and not closed through CloseAlert;
        /// only then is the evaluator's messageTimedOutEvent invoked with the current message id.
        /// For example, displayed true with closed false invokes it, while displayed false or
        /// closed true returns early. A failing script call is logged, not thrown.
        /// </summary>
        public async Task OnWindowClosed()
        {
            if (!_displayAlertCalled || _closeAlertCalled)
            {
                _logger.Debug("Window Closed, not rescheduling.  DisplayAlertCalled = {DisplayAlertCalled}, CloseAlertCalled = {CloseAlertCalled}", _displayAlertCalled, _closeAlertCalled);
                return;
            }

            _logger.Debug("Window Closed, rescheduling.  DisplayAlertCalled = {DisplayAlertCalled}, CloseAlertCalled = {CloseAlertCalled}", _displayAlertCalled, _closeAlertCalled);

            if (_scriptContext == null)
            {
                _logger.Warning("Script context null, cannot defer notification");
                return;
            }

            try
            {
                var result = await _scriptContext.Invoke("messageTimedOutEvent", _messageId);
                _logger.Information("Ran messageTimedOutEvent, result {Result}", result.GetLastCompletionResults().ToString());
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to invoke evaluator script on window close");
            }
        }

        /// <summary>
        /// Fetches the record extension for the current message id and derives two spans from its
        /// timestamps: ResponseTime = ExecuteImmediatelyTimestamp − CpeTimestamp, and TotalTime =
        /// clock now − CpeTimestamp. For example, 12:00:00 and 12:00:05 with now at 12:00:30 give 5
        /// s and 30 s. Missing data returns None, and a parse or command failure is logged and also
        /// returns None.
        /// </summary>
        public Maybe<NcpResponseTime> GetResponseTime()
        {
            try
            {
                var response = _productCallback
                    .SendCommand<MCRecordExtension>(
                        new GetMCRecordExtensionMessage
                        {
                            NCPMessageId = MessageId
                        });
                var messageExtension = response?.Payload;
                if (messageExtension == null || string.IsNullOrEmpty(messageExtension.CpeTimestamp) || string.IsNullOrEmpty(messageExtension.ExecuteImmediatelyTimestamp))
                {
                    _logger.Debug("No extension data available for message {Id} : {@MCRecordExtension}", MessageId, messageExtension);
                    return Maybe.None;
                }
                var now = _clock.UtcNow;

                // A string without an offset parses as an unspecified kind, which ToUniversalTime
                // treats as local time.
                var mtTimestamp = DateTime.Parse(messageExtension.CpeTimestamp).ToUniversalTime();
                var mobileTimestamp = DateTime.Parse(messageExtension.ExecuteImmediatelyTimestamp).ToUniversalTime();
                var mtResponseTime = mobileTimestamp - mtTimestamp;
                var total = now - mtTimestamp;

                _logger.Debug("GetResponseTime: Total = {Total} ResponseTime = {ResponseTIme}", total.TotalSeconds, mtResponseTime.TotalSeconds);
                return new NcpResponseTime(mtResponseTime, total);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to get message response time");
            }
            return Maybe.None;
        }

        /// <summary>
        /// Stores the response in _mcRecordData even when it then reports failure. It returns true
        /// only when a record exists and its expiration, in Unix milliseconds, is later than the
        /// clock's current UTC time; an expiration equal to now counts as expired.
        /// </summary>
        private bool GetMCRecord(string ncpMessageId)
        {
            var getMCRecord = new GetMCRecordMessage { NCPMessageId = ncpMessageId };
            var response = _productCallback.SendCommand<MCRecordData>(getMCRecord);
            _mcRecordData = response.Payload;
            if (_mcRecordData == null)
            {
                _logger.Error("No MCRecord found with message ID: {MessageId}", ncpMessageId);
                return false;
            }
            if (From(_mcRecordData.MessageExpirationTimeStamp) <= _clock.UtcNow)
            {
                _logger.Error("Message with ID: '{MessageId}' is expired.", ncpMessageId);
                return false;
            }

            _logger.Information("MCRecord found with message ID: {MessageId}", ncpMessageId);
            return true;
        }

        /// <summary>
        /// Converts Unix epoch milliseconds to UTC, so 1000 becomes one second past the epoch;
        /// out-of-range values throw ArgumentOutOfRangeException.
        /// </summary>
        private static DateTime From(long timestamp)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).UtcDateTime;
        }

        /// <summary>
        /// Sets _messageId first, so MessageId is available even if a later step fails. It loads
        /// platform bridge version 1 and the evaluator named in the record, each decoded with the
        /// system default encoding. It then points the native bridge at the alert context and this
        /// message and builds the context. A missing script or any exception returns false.
        /// </summary>
        private async Task<bool> InitializeScriptContext(string ncpMessageId)
        {
            try
            {
                _messageId = ncpMessageId;
                // get and validate platform bridge script
                const int platformBridgeVersion = 1;
                var getPlatformBridge = new GetPlatformBridgeMessage { BridgeVersion = platformBridgeVersion };
                var platformBridgeResponse = _productCallback.SendCommand<IFileStorage>(getPlatformBridge);
                if (platformBridgeResponse.Payload == null)
                {
                    _logger.Error("No platform bridge script found with version: {BridgeVersion}", platformBridgeVersion);
                    return false;
                }
                _logger.Information("Platform bridge script found with version: {BridgeVersion}", platformBridgeVersion);
                _platformBridgeScript = System.Text.Encoding.Default.GetString(platformBridgeResponse.Payload.Data);
                // Signaled before the evaluator lookup, so waiters are released even when the
                // evaluator turns out to be missing.
                _platformBridgeScriptReady.Set();

                // get and validate evaluator script
                var getMessageEvaluator = new GetEvaluatorMessage
                {
                    EvaluatorName = _mcRecordData.MessageEvaluatorName,
                    EvaluatorVersion = _mcRecordData.MessageEvaluatorVersion
                };
                var evaluatorResponse = _productCallback.SendCommand<IFileStorage>(getMessageEvaluator);
                if (evaluatorResponse.Payload == null)
                {
                    _logger.Error("No evaluator script found with name: {EvaluatorName} | version {EvaluatorVersion}",
                        _mcRecordData.MessageEvaluatorName, _mcRecordData.MessageEvaluatorVersion);
                    return false;
                }
                _logger.Information("Evaluator script found with name: {EvaluatorName} | version {EvaluatorVersion}",
                    _mcRecordData.MessageEvaluatorName, _mcRecordData.MessageEvaluatorVersion);

                var evaluatorScript = System.Text.Encoding.Default.GetString(evaluatorResponse.Payload.Data);

                _nativeBridge.SetDisplayContext(DisplayContext.Alert);
                _nativeBridge.SetMessageId(_messageId);

                var parentVariables = new[] { ("NCP", (object)_nativeBridge) };
                // The scripts are passed in this order so that the evaluator comes after both the
                // bridge and the script that sets the message id for the alert context.
                var scripts = new[]
                {
                    _platformBridgeScript,
                    NcpEvaluatorSupport.CreateSetMessageIdScript(_messageId, NcpEvaluatorSupport.ContextAlert),
                    evaluatorScript
                };

                _scriptContext = await _scriptContextFactory.CreateContext(parentVariables, scripts, CancellationToken.None);
                _logger.Information("Script context initialized successfully");
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Script context did not initialize successfully");
                return false;
            }
        }

        /// <summary>
        /// Applies a valid position, then fetches resources by the record's id and content version,
        /// so it depends on the _mcRecordData stored by ExecuteMessage. With no resources, it
        /// raises Cancelled on the UI thread, reports FailAlertError and leaves _isAlertInitialized
        /// false. Otherwise each entry becomes a MemoryStream under its name.
        /// </summary>
        private void InitializeAlertHandler(object sender, InitializeAlertEventArgs args)
        {
            _logger.Information("Initializing alert");
            _initializeAlertCallCount++;
            if (args.Position.Valid)
            {
                AlertPositionChanged?.Invoke(this, new AlertPositionChangedEventArgs(args.Position));
            }
            
            var getResourcesMessage =
                new GetResourcesMessage { NcpMessageId = _mcRecordData.MessageId, NcpMessageVersion = _mcRecordData.MessageContentVersion };
            var fileStorageResponse = _productCallback.SendCommand<IFileStorage>(getResourcesMessage);
            if (fileStorageResponse.Payload == null)
            {
                _logger.Error("No resources found with ID: {MessageId} | version: {MessageVersion}", _mcRecordData.MessageId, _mcRecordData.MessageVersion);
                _dispatcher.Invoke(() => Cancelled?.Invoke(this, EventArgs.Empty));
                args.Result = Status.FailAlertError;
                return;
            }

            _logger.Information("Resources found with ID: {MessageId} | version: {MessageVersion}", _mcRecordData.MessageId, _mcRecordData.MessageVersion);
            foreach (var ncpMessageResourceEntry in fileStorageResponse.Payload.Payload)
            {
                var resourceName = ncpMessageResourceEntry.Item1;
                var resourceData = ncpMessageResourceEntry.Item2;
                // A name already present, whether repeated in this payload or left from an earlier
                // InitializeAlert call, is logged and skipped, so the first stream is kept.
                if (_resourceStreams.ContainsKey(resourceName))
                {
                    _logger.Debug("Already initialized: {IsAlertInitialized} ({InitializeAlertCallCount} calls)", _isAlertInitialized, _initializeAlertCallCount);
                    _logger.Error("Resource {ResourceName} already loaded for message id {MessageId}, version {MessageVersion}", resourceName, _mcRecordData.MessageId, _mcRecordData.MessageVersion);
                    continue;
                }
                _resourceStreams.Add(resourceName, new MemoryStream(resourceData));
            }

            _resourceStreamsReady.Set();
            args.Result = Status.Success;
            // Set last, so ExecuteMessage skips its Cancelled event only when every step above has
            // completed.
            _isAlertInitialized = true;
        }

        /// <summary>
        /// Displayed is raised only on the first display in a run. Later calls still apply a valid
        /// position and always apply the window style. These three events are raised on the calling
        /// thread, while Cancelled, Closed and Minimized go through the UI dispatcher.
        /// </summary>
        private void DisplayAlertHandler(object sender, DisplayAlertEventArgs args)
        {
            _logger.Information("Displaying alert : {@DisplayAlertEventArgs}", args);
            if (!_displayAlertCalled)
            {
                Displayed?.Invoke(this, args);
            }
            _displayAlertCalled = true;
            if (args.Position.Valid)
            {
                AlertPositionChanged?.Invoke(this, new AlertPositionChangedEventArgs(args.Position));
            }
            AlertWindowStyleChanged?.Invoke(this, new AlertWindowStyleChangedEventArgs(args.WindowStyle));
            args.Result = Status.Success;
        }

        /// <summary>
        /// Marks the close so that OnWindowClosed will not reschedule, then picks the event by
        /// reason, ignoring case. For example, "Abort" raises Cancelled, while an empty reason or
        /// "done" raises Closed with the original arguments.
        /// </summary>
        private void CloseAlertHandler(object sender, CloseAlertEventArgs args)
        {
            _logger.Information("Closing alert : {@CloseAlertEventArgs}", args);
            _closeAlertCalled = true;

            if (!string.IsNullOrEmpty(args.ClosingReason) && CancelReasons.Contains(args.ClosingReason.ToLower()))
            {
                _logger.Debug("Cancelling alert due to close reason : {Reason}", args.ClosingReason);
                _dispatcher.Invoke(() => Cancelled?.Invoke(this, EventArgs.Empty));
            }
            else
            {
                _dispatcher.Invoke(() => Closed?.Invoke(this, args));
            }

            args.Result = Status.Success;
        }

        private void MinimizeAlertHandler(object sender, EventArgs args)
        {
            _logger.Information("Minimizing alert");
            _dispatcher.Invoke(() => Minimized?.Invoke(this, EventArgs.Empty));
        }
    }
}
