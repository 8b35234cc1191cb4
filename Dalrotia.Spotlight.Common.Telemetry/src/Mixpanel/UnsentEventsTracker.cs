/*
 * Turns the library's event-driven resending of stored unsent events into awaitable tasks. Each
 * call subscribes to the library's completion event, starts the resend and then waits for that
 * event, bounded by a one-minute OrTimeout. Errors raised in that sequence are logged, not
 * rethrown, and the handler is always removed afterwards. The handler does not tell calls apart,
 * so while calls overlap, any completion event ends every pending wait.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Telemetry.Mixpanel
{
    public interface IUnsentEventsTracker
    {
        Task TrackUnsentEventsAsync(IDictionary<string, object> additionalParameters);
        Task TrackUnsentEventsAsync(string file, IDictionary<string, object> additionalParameters);
    }

    [ExportEx(typeof(IUnsentEventsTracker))]
    internal sealed class UnsentEventTracker : IUnsentEventsTracker, IDisposable
    {
        private readonly Dalrotia.Common.Mixpanel.IUnsentEventsTracker _tracker;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UnsentEventTracker>(Component.Telemetry);

        public UnsentEventTracker(Dalrotia.Common.Mixpanel.IMixpanelEventTrackerFactory factory, IConfiguration configuration)
        {
            // Reads stored events from the injected configuration's storage folder, and sends are
            // enabled immediately.
            _tracker = factory.CreateUnsentEventsTracker(configuration.StoragePath, new MixpanelLoggerAdapter(_logger));
            _tracker.EventTrackerEnabled = true;
        }

        public Task TrackUnsentEventsAsync(IDictionary<string, object> additionalParameters)
        {
            return StartAndWaitForCompletionAsync(() => _tracker.TrackUnsentEventsAsync(additionalParameters));
        }

        public Task TrackUnsentEventsAsync(string file, IDictionary<string, object> additionalParameters)
        {
            return StartAndWaitForCompletionAsync(() => _tracker.TrackUnsentEventsAsync(file, additionalParameters));
        }

        public void Dispose()
        {
            _tracker?.Dispose();
        }

        private async Task StartAndWaitForCompletionAsync(Action action)
        {
            // Completed by the handler. TrySetResult tolerates the event firing more than once.
            var tcs = new TaskCompletionSource<bool>();

            void Handler(object sender, EventArgs args)
            {
                tcs.TrySetResult(true);
            }

            try
            {
                // Subscribing before starting the action means a completion raised while the
                // action is still running is not missed.
                _tracker.TrackingCompleted += Handler;
                action();
                await tcs.Task.OrTimeout(TimeSpan.FromMinutes(1));
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed tracking unsent events");
            }
            finally
            {
                // Removing the handler here keeps handlers from piling up on the library tracker
                // across calls.
                _tracker.TrackingCompleted -= Handler;
            }
        }
    }
}
