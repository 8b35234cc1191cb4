/*
 * Sends one named product event over the NCP callback channel each time the scheduler runs this
 * executor, but only while the daily-event feature is enabled. Execute checks CanExecute, builds a
 * CaptureProductEventCommand with the fixed event name, sends it through the injected callback
 * thunk and only logs the reply. Once the feature check passes, the reply never changes the return
 * value.
 */
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using Serilog;
using System;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Scheduler
{
    [ExportEx(typeof(ISchedulerExecutor), IfAlreadyExported.AppendNotKeyed)]
    internal class DailyNcpEventSender : ISchedulerExecutor
    {
        /// <summary>
        /// This name goes into every command this executor sends; it is fixed, whereas the startup
        /// executor reads its event name from a feature.
        /// </summary>
        private const string DailyNcpTriggerName = "DalrotiaHeartbeat";

        public Guid ExecutorId => Definitions.Executors[TaskExecutor.DailyNcpTrigger];

        private readonly INcpCallbackThunk _productCallback;
        private readonly IDailyEventFeature _dailyEventFeature;

        private readonly ILogger _logger = LoggerFactory.GetLogger<DailyNcpEventSender>(Component.NCP);

        public DailyNcpEventSender(INcpCallbackThunk productCallback, IDailyEventFeature dailyEventFeature)
        {
            _productCallback = productCallback;
            _dailyEventFeature = dailyEventFeature;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            return true; // we can execute any job
        }

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            // The mode and arguments are ignored; only the feature toggle decides.
            return _dailyEventFeature.IsEnabled();
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            if (!CanExecute(mode, arguments))
            {
                return false;
            }

            _logger.Debug("Sending NCP product event: {EventName}", DailyNcpTriggerName);
            var productEventCommand = new CaptureProductEventCommand()
            {
                EventName = DailyNcpTriggerName
            };

            MessageBase<ProductEventResponse> response = _productCallback.SendCommand<ProductEventResponse>(productEventCommand);
            // This is null when either the response or its Result is null, so a missing reply and
            // a null result both take the warning branch.
            bool? success = response?.Result;

            if (!success.HasValue)
            {
                _logger.Warning("The result of NCP product event ({EventName}) execution was null unexpectedly", DailyNcpTriggerName);
            }
            else
            {
                // response cannot be null here, because success only has a value when response was
                // non-null. Payload and RequestStatus may still be null, which logs a null status.
                ProductEventResponseStatus? status = response.Payload?.RequestStatus?.Status;
                _logger.Debug("NCP product event execution outcome: {EventName}, result = {Result}, status = {Status}", DailyNcpTriggerName, success, status);
            }

            return true; // start up the schedule again
        }
    }
}
