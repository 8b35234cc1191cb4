/*
 * Builds worker processes that run the service worker executable hidden, with redirected standard
 * input and output, and hands them to WorkerProcess with the shared process starter.
 */
using System.Diagnostics;
using System.IO;
using Dalrotia.Spotlight.Common.Interface;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Worker
{
    [ExportEx(typeof(IWorkerProcessFactory))]
    public class WorkerProcessFactory : IWorkerProcessFactory
    {
        private readonly IProcessStarter _processStarter;

        public WorkerProcessFactory(IProcessStarter processStarter)
        {
            _processStarter = processStarter;
        }

        /// <summary>
        /// Virtual so a derived factory can point at another executable; the working directory
        /// follows it.
        /// </summary>
        protected virtual string WorkerFileName { get; } = ProductDefinitions.ServiceWorkerPath;

        public IWorkerProcess Create(string parameters)
        {
            var process = new Process
            {
                EnableRaisingEvents = true,
                StartInfo = new ProcessStartInfo
                {
                    WorkingDirectory = Path.GetDirectoryName(WorkerFileName),
                    FileName = WorkerFileName,
                    Arguments = parameters.Trim(),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                }
            };

            return new WorkerProcess(_processStarter, new ProcessWrapper(process));
        }
    }
}
