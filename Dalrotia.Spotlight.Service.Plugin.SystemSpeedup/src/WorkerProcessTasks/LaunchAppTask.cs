/*
 * Starts an application through IBootDelayLoadHelper, using everything after this task's key on
 * the command line the helper returns as the command to start.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Interfaces;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.LaunchApp)]
    public class LaunchAppTask : IWorkerProcessTask
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<LaunchAppTask>();

        private readonly IBootDelayLoadHelper _bootDelayLoadHelper;

        public LaunchAppTask(IBootDelayLoadHelper bootDelayLoadHelper)
        {
            _bootDelayLoadHelper = bootDelayLoadHelper;
        }

        public int Run(string[] args)
        {
            var cmdLine = _bootDelayLoadHelper.GetCommandLine();

            // The key must be followed by a space and is matched ignoring case. A key at the very
            // end of the line is not found, and Run returns 1.
            var startIndex = cmdLine.IndexOf($"{WorkerTaskId.LaunchApp} ", StringComparison.InvariantCultureIgnoreCase);

            if (startIndex < 0)
            {
                _logger.Error("Can't launch an application: launch-arguments are not found");

                return 1;
            }

            // Moves to the space that ends the key. For "host.exe KEY C:\a.exe -s" the kept text
            // is "C:\a.exe -s", and if nothing follows that space Run returns 2 below.
            startIndex = cmdLine.IndexOf(' ', startIndex);

            cmdLine = cmdLine.Substring(startIndex + 1);

            if (string.IsNullOrEmpty(cmdLine))
            {
                _logger.Error("Can't launch an application: launch-arguments are empty");

                return 2;
            }

            _logger.Debug("Launch delayed app: {Cmd}", cmdLine);

            _bootDelayLoadHelper.StartItem(cmdLine, string.Empty);

            return 0;
        }

        public void Cancel()
        {
            
        }
    }
}
