/*
 * Runs scheduled tasks whose arguments are JSON for a ScheduleTaskData: it wraps the parsed data
 * in an ExecuteTaskMessage and sends it through the NCP communicator. CanExecute and IsValidJob
 * rest on the same parse, so a job is valid only when its arguments are non-blank and deserialize
 * to a non-null object. Execute parses the arguments again rather than relying on an earlier
 * check, and turns any exception into a false result.
 */
using System;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Utils.Ncp;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Scheduler
{
    [ExportEx(typeof(ISchedulerExecutor), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class NcpExecutor : ISchedulerExecutor
    {
        private readonly INcpCommunicator _ncpCommunicator;
        private readonly INcpFeature _ncpFeature;
        public Guid ExecutorId => Common.Interface.Scheduler.Definitions.Executors[Common.Interface.Scheduler.TaskExecutor.Ncp];

        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpExecutor>(Component.NCP);

        public NcpExecutor(INcpCommunicator ncpCommunicator, INcpFeature ncpFeature)
        {
            _ncpCommunicator = ncpCommunicator;
            _ncpFeature = ncpFeature;
        }

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            // The feature toggle is checked first, so with the feature off the arguments are
            // neither parsed nor logged.
            return _ncpFeature.IsEnabled() && IsValidJob(arguments);
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            try
            {
                // Execute does not call CanExecute, so it still runs while the feature is disabled
                // as long as the arguments parse.
                if (!TryParseTaskData(arguments, out var taskData))
                {
                    _logger.Warning("Unable to execute task, deserializing task data failed: {Arguments}", arguments);
                    return false;
                }

                var execTask = new ExecuteTaskMessage
                {
                    ScheduleTaskData = taskData
                };

                MessageBase<Nil> execTaskResult = _ncpCommunicator.SendCommand<Nil>(execTask);
                _logger.Information("{@ExecuteTaskMessage} result = {@MessageBase}",
                        execTask,
                        execTaskResult);

                // The communicator's Result becomes the executor's result; a null reply throws
                // here inside the try and ends as false.
                return execTaskResult.Result;
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Failed to execute task: {Arguments}", arguments);
            }

            return false;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            return IsValidJob(arguments);
        }

        private bool IsValidJob(string arguments)
        {
            // Blank input is rejected before parsing, since it can never yield task data.
            if (string.IsNullOrWhiteSpace(arguments))
            {
                _logger.Warning("NcpExecutor - arguments empty, cannot execute task");
                return false;
            }

            try
            {
                // Malformed JSON throws rather than returning false, hence the catches below; both
                // catches log and fall through to false.
                return TryParseTaskData(arguments, out var _);
            }
            catch (Newtonsoft.Json.JsonReaderException readerException)
            {
                _logger.Warning(readerException, "Exception validating task json");
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Unknown exception validation task json");
            }

            return false;
        }

        private static bool TryParseTaskData(string arguments, out ScheduleTaskData result)
        {
            // https://github.com/JamesNK/Newtonsoft.Json/issues/1286 
            result = Newtonsoft.Json.JsonConvert.DeserializeObject<ScheduleTaskData>(arguments);
            // Deserializing the JSON literal null gives a null result, which counts as a failed
            // parse rather than an exception.
            return result != null;
        }
    }
}
