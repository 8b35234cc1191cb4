/*
 * Registered under the PrivacyScanner task key. Both Run and Cancel throw NotSupportedException,
 * so resolving succeeds but invoking either member fails.
 */
using System;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.PrivacyScanner)]
    public class PrivacyScannerTask : IWorkerProcessTask
    {
        public int Run(string[] args)
        {
            throw new NotSupportedException();
        }

        public void Cancel()
        {
            throw new NotSupportedException();
        }
    }
}
