/*
 * Adapts an NCP alert model to a hosted message window: model events become view-model events and
 * bindable properties, and a session switch is treated like a cancellation. Close and cancel
 * requests only record whether a close reason exists and then raise CloseRequested. Once the host
 * has closed the window it calls OnClosed, which raises Closed with that reason or Cancelled
 * without one. When the alert reports that it is displayed, timing and script-supplied telemetry
 * are written into the message's trigger parameters before Shown is raised. OnWindowClosed must be
 * called to detach the session-switch handler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Alert;
using DryIocAttributes;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Dalrotia.Oxygen.Ncp.Bridge;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    [ExportEx(typeof(INcpMessageViewModel))]
    internal sealed class NcpMessageViewModel : ViewModel, INcpMessageViewModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpMessageViewModel>();
        private readonly INcpMessageModel _model;
        private readonly INcpCloseReasonConverter _closeReasonConverter;
        private NcpAlertPosition _alertPosition;
        private AlertWindowStyle _alertWindowStyle;
        /// <summary>
        /// Null means the last request was a cancel, and a value means a close with a converted
        /// reason. Cancel and Close write it and OnClosed reads it, so the most recent request
        /// decides which event is raised.
        /// </summary>
        private global::Dalrotia.Spotlight.Common.Interface.Notifications.CloseReason? _closeReason;
        /// <summary>
        /// Kept in a field so OnWindowClosed can remove the very same delegate; a fresh lambda
        /// there would not match, and the static SessionSwitch event would keep this instance
        /// reachable.
        /// </summary>
        private readonly SessionSwitchEventHandler _sessionSwitchHandler;

        public event EventHandler<InProductMessageShownEventArgs> Shown;
        public event EventHandler<InProductMessageClosedEventArgs> Closed;
        public event EventHandler<InProductMessageEventArgs> Cancelled;
        public event EventHandler CloseRequested;
        public event EventHandler<EventArgs> MinimizeRequested;

        public NcpMessageViewModel(INcpMessageModel model, INcpCloseReasonConverter closeReasonConverter)
        {
            _model = model;
            _closeReasonConverter = closeReasonConverter;
            _model.Cancelled += (_, args) => Cancel();
            _model.Closed += (_, args) => Close(args.ClosingReason);
            _model.AlertPositionChanged += (_, args) => AlertPosition = args.Position;
            _model.AlertWindowStyleChanged += (_, args) => AlertWindowStyle = args.Style;
            _model.Displayed += OnAlertDisplayed;
            _model.Minimized += OnMinimize;
            _sessionSwitchHandler = (_, args) => Cancel();
            SystemEvents.SessionSwitch += _sessionSwitchHandler;
        }

        public InProductMessage Message { get; set; }
        public string MessageId => _model.MessageId;
        public INativeBridge NativeBridge => _model.NativeBridge;
        public string PlatformBridgeScript => _model.PlatformBridgeScript;
        public IReadOnlyDictionary<string, Stream> ResourceStreams => _model.ResourceStreams;

        public NcpAlertPosition AlertPosition
        {
            get => _alertPosition;
            private set => SetProperty(ref _alertPosition, value);
        }

        public AlertWindowStyle AlertWindowStyle
        {
            get => _alertWindowStyle;
            private set => SetProperty(ref _alertWindowStyle, value);
        }

        public void SetNativeBridgeCallbackInvoker(CallbackInvoker callbackInvoker)
            => _model.SetNativeBridgeCallbackInvoker(callbackInvoker);

        public Task EnsurePlatformBridgeScriptReady() => _model.EnsurePlatformBridgeScriptReady();

        public Task EnsureResourceStreamsReady() => _model.EnsureResourceStreamsReady();

        public void OnWindowShown()
        {
            // Raising both again lets bindings attached when the window appears read values the
            // model may have reported before that.
            RaisePropertyChanged(nameof(AlertPosition));
            RaisePropertyChanged(nameof(AlertWindowStyle));
        }

        public async Task OnWindowClosed()
        {
            // The handler is detached before awaiting the model, so a session switch during the
            // asynchronous close cannot trigger another Cancel.
            SystemEvents.SessionSwitch -= _sessionSwitchHandler;
            await _model.OnWindowClosed();
        }

        public bool SuppressTelemetry { get; set; }

        public void OnClosed()
        {
            if (_closeReason.HasValue)
            {
                Closed?.Invoke(this, new InProductMessageClosedEventArgs(Message, _closeReason.Value));
            }
            else
            {
                Cancelled?.Invoke(this, new InProductMessageEventArgs(Message));
            }
        }

        private void OnAlertDisplayed(object sender, DisplayAlertEventArgs e)
        {
            _logger.Debug("Alert displayed, raising {Shown} event for args {Args}", nameof(Shown), e);

            // Telemetry is written only when not suppressed, but Shown is raised either way and
            // carries the flag.
            if (!SuppressTelemetry)
            {
                SetAlertDisplayedTelemetry(e);
            }

            Shown?.Invoke(this, new InProductMessageShownEventArgs(Message, SuppressTelemetry));
        }

        private void OnMinimize(object sender, EventArgs e)
        {
            // The style comes from the model's AlertWindowStyleChanged event; unless it includes
            // AllowMinimize, the request is logged and dropped.
            if (!AlertWindowStyle.HasFlag(AlertWindowStyle.AllowMinimize))
            {
                _logger.Warning("Minimize request on an alert that is not minimizable");
                return;
            }
            MinimizeRequested?.Invoke(this, EventArgs.Empty);
        }

        private void Cancel()
        {
            // Clearing the reason makes OnClosed raise Cancelled even if an earlier Close had
            // stored one.
            _closeReason = null;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void Close(string closingReason)
        {
            _closeReason = _closeReasonConverter.Convert(closingReason);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void SetAlertDisplayedTelemetry(DisplayAlertEventArgs e)
        {
            // Timing entries are added before script entries, and all are then assigned by name,
            // so a repeated name keeps its last value. Script names carry a dynamic_ prefix and so
            // differ from the two timing keys.
            var telemetry = new List<(string, string)>();

            GetTimingTelemetry().Match(
                values => telemetry.AddRange(values),
                () => { _logger.Information("No timing data available for message {Id}", MessageId); });
            GetCustomTelemetry(e).Match(
                values => telemetry.AddRange(values),
                () => { _logger.Debug("No additional telemetry supplied by script"); });

            telemetry.ForEach(x =>
            {
                _logger.Information("Adding alert telemetry {Name} = {Value}", x.Item1, x.Item2);
                // The indexer adds a new parameter or overwrites an existing one with the same
                // name.
                Message.Trigger.Parameters[x.Item1] = x.Item2;
            });
        }

        private Maybe<List<(string, string)>> GetTimingTelemetry()
        {
            var timings = _model.GetResponseTime();

            return timings.Match(
                time =>
                {
                    _logger.Information("Updating NPC response time {@NcpResponseTime}", time);

                    // Seconds are formatted with the invariant culture, so a response time of 1.5
                    // seconds is stored as "1.5" rather than "1,5" under a comma-decimal culture.
                    return Maybe.Some(new List<(string, string)>
                    {
                        ("message_response_time", $"{time.ResponseTime.TotalSeconds.ToString(CultureInfo.InvariantCulture)}"),
                        ("message_shown_response_time", $"{time.TotalTime.TotalSeconds.ToString(CultureInfo.InvariantCulture)}")
                    });
                },
                () => Maybe.None);
           
        }

        private Maybe<List<(string, string)>> GetCustomTelemetry(DisplayAlertEventArgs args)
        {
            JObject telemetry = args?.OptionalTelemetry;
            // A null args, a missing OptionalTelemetry object or an empty one all yield no
            // entries.
            if (telemetry == null || telemetry.Count == 0)
            {
                _logger.Debug("No display telemetry for message {Id} : {Args}", args?.MessageId ?? "<null>", args);
                return Maybe.None;
            }

            // Only properties whose value is a JValue are kept, so nested objects and arrays are
            // dropped. For {"step": 3, "ctx": {}} the result is the single entry ("dynamic_step",
            // "3").
            return telemetry.Properties()
                .Where(val => val.Value is JValue)
                .Select(x => ($"dynamic_{x.Name}", (string)x.Value))
                .ToList();
        }
    }
}
