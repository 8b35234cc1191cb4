/*
 * Worker task that uses UserModeHelper to write a session file for the session the current process
 * runs in. It returns 0 on success, 1 for a system session and 2 when any exception is thrown.
 */
using System;
using System.Diagnostics;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker.Tasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.WriteUmh)]
    public class WriteUmhTask : IWorkerProcessTask
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<WriteUmhTask>();

        public int Run(string[] args)
        {
            int sessionId = Process.GetCurrentProcess().SessionId;
            try
            {
                // Session 0 is where services run, so only sessions with ID 1 and above are
                // written.
                if (sessionId <= 0)
                {
                    _logger.Warning("Writing UMH file for system sessions ({SessionId}) is not supported", sessionId);
                    return 1;
                }

                _logger.Information("Writing UMH file for session {SessionId}", sessionId);
                // The using block disposes the helper even if writing throws; the exception then
                // reaches the catch and yields 2.
                using (var umh = new UserModeHelper(sessionId))
                {
                    umh.WriteSessionFile();
                }

                return 0;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unable to write UMH file for session {SessionId}", sessionId);
                return 2;
            }
        }

        public void Cancel()
        {
        }
    }
}
