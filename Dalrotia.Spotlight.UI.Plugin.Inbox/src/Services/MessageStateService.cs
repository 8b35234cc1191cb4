/*
 * Records an inbox message's new state through the inbox script evaluator and decides whether to
 * pass it on. Update hands the work to a thread-pool task and returns at once. UpdateAsync runs
 * the evaluator script through ExecuteSafe, which turns any exception into an UnspecifiedError
 * result. A non-success status is reported as a telemetry event. A success that the script marks
 * as needing a broadcast is forwarded to the NCP service.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Services
{
    [ExportEx(typeof(IMessageStateService))]
    internal sealed class MessageStateService : IMessageStateService
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<MessageStateService>();

        private readonly INcpService _ncp;
        private readonly INcpEvaluator _evaluator;
        private readonly ITaskRunner _taskRunner;
        private readonly INcpTelemetryServiceClient _telemetry;

        /// <summary>
        /// The evaluator is imported under the Inbox display-context key.
        /// </summary>
        public MessageStateService(INcpService ncp, [ImportEx(Dalrotia.Oxygen.Ncp.DisplayContext.Inbox)] INcpEvaluator evaluator, ITaskRunner taskRunner, INcpTelemetryServiceClient telemetry)
        {
            _ncp = ncp;
            _evaluator = evaluator;
            _taskRunner = taskRunner;
            _telemetry = telemetry;
        }

        public void Update(MessageId id, MessageState state)
        {
            // The state is passed on as its enum name in upper case, and the caller does not wait
            // for the result.
            _taskRunner.StartOnThreadPoolThread(() => UpdateAsync(id, state.ToString().ToUpper()));
        }

        private async Task UpdateAsync(MessageId id, string state)
        {
            string messageId = id.Id;
            SaveMessageResult result = await ExecuteSafe(id, state);

            // A success that needs no broadcast ends here, and nothing further is sent.
            if (result.Status != EvaluatorStatus.Success)
            {
                _telemetry.Send(
                    new NcpTelemetryArgs
                    {
                        MessageId = messageId,
                        EventType = "FAILED_SAVEINBOXMESSAGELOCALSTATE",
                        ErrorText = $"SaveInboxMessageLocalStateAndDetermineIfBroadcastRequired() call failed with result: {result.Status}",
                    });
            }
            else if (result.IsBroadcastRequired)
            {
                _ncp.UpdateMessageState(id, state);
            }
        }

        private async Task<SaveMessageResult> ExecuteSafe(MessageId id, string state)
        {
            try
            {
                string messageId = id.Id;

                var script = new EvaluatorScript(
                    "saveInboxMessageLocalStateAndDetermineIfBroadcastRequired",
                    messageId, state);

                return await _evaluator.ExecuteAsync<SaveMessageResult>(id, script);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Evaluator call saveInboxMessageLocalStateAndDetermineIfBroadcastRequired() failed to run with new state \"{State}\"", state);
                // Returning a result instead of rethrowing keeps the fire-and-forget task from
                // faulting and sends the failure into the telemetry branch of UpdateAsync.
                return new SaveMessageResult(EvaluatorStatus.UnspecifiedError, false);
            }
        }
    }
}
