using System;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.Models.Feedback
{
    /// <summary>
    /// One feedback at a time. Start reports the shown dialog, End reports what was entered and
    /// makes the flow inactive again. A flow started by the product (after a smart scan, not from
    /// the title bar) counts as triggered, and the user is asked that way only once.
    /// </summary>
    [ExportEx(typeof(IFeedbackFlow))]
    internal sealed class FeedbackFlow : IFeedbackFlow, IDisposable
    {
        private const string AskedAfterSmartScanEntry = "FeedbackAskedAfterSmartScan";

        private readonly ITelemetryServiceClient _telemetry;
        private readonly ICurrentUserSettings _settings;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FeedbackFlow>();
        private readonly UpdatableObservableProperty<FeedbackFlowState> _state =
            new UpdatableObservableProperty<FeedbackFlowState>(FeedbackFlowState.Inactive);
        private readonly object _gate = new object();
        private CustomerFeedback _feedback;
        private FeedbackSource _source;
        private bool _triggered;

        public FeedbackFlow(ITelemetryServiceClient telemetry, ICurrentUserSettings settings)
        {
            _telemetry = telemetry;
            _settings = settings;
            CanStart = new ReactiveProperty<bool>(_state.Select(state => state == FeedbackFlowState.Inactive), true);
        }

        public IReactiveProperty<FeedbackFlowState> State => _state;

        public IReactiveProperty<bool> CanStart { get; }

        public bool IsDueToAskForFeedback => !_settings.Read(SettingsSections.UserInterface, AskedAfterSmartScanEntry, false);

        public void Start(FeedbackSource source)
        {
            lock (_gate)
            {
                if (_feedback != null)
                {
                    _logger.Debug("Feedback flow already started");
                    return;
                }

                _feedback = new CustomerFeedback();
                _source = source;
                _triggered = source != FeedbackSource.General;
            }

            if (_triggered)
            {
                _settings.Write(SettingsSections.UserInterface, AskedAfterSmartScanEntry, true);
            }

            _telemetry.FeedbackShown(new FeedbackShownArgs { Source = _source, Triggered = _triggered });
            _state.Update(FeedbackFlowState.Started);
        }

        public void Update(Action<CustomerFeedback> update)
        {
            lock (_gate)
            {
                if (_feedback != null)
                {
                    update(_feedback);
                }
            }
        }

        public void End()
        {
            CustomerFeedback feedback;
            lock (_gate)
            {
                feedback = _feedback;
                _feedback = null;
            }

            if (feedback == null)
            {
                return;
            }

            _telemetry.CustomerFeedback(new CustomerFeedbackArgs
            {
                Source = _source,
                Triggered = _triggered,
                Rating = feedback.Rating,
                Comments = feedback.Comments,
                Complete = feedback.WasCompleted
            });
            _state.Update(FeedbackFlowState.Inactive);
        }

        public void Dispose()
        {
            CanStart.Dispose();
            _state.Dispose();
        }
    }
}
