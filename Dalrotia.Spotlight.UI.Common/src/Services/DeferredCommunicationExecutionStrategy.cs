using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    /// <summary>
    /// Sends a message to the service later, on a thread-pool thread, so the window or page that
    /// reports it never waits on the service; a failed send is logged by the task runner.
    /// </summary>
    [ExportEx(typeof(IDeferredCommunicationExecutionStrategy))]
    internal sealed class DeferredCommunicationExecutionStrategy : IDeferredCommunicationExecutionStrategy
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DeferredCommunicationExecutionStrategy>(Component.UI);
        private readonly ITaskRunner _taskRunner;

        public DeferredCommunicationExecutionStrategy(ITaskRunner taskRunner)
        {
            _taskRunner = taskRunner;
        }

        public void Execute(Action action, DefaultArgs arguments)
        {
            _logger.Verbose("Deferring {Arguments}", arguments.GetType().Name);
            _taskRunner.StartOnThreadPoolThread(action);
        }
    }
}
