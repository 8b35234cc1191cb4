/*
 * Asks the scheduler to run its AvUpdate internal task at once, either as a named app command or
 * as a command-line action. The parameter string is ignored.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    /// <summary>
    /// The two ExportEx attributes register the same class under IAppCommand and
    /// ICommandLineAction. AppendNotKeyed adds it beside other implementations rather than
    /// replacing them.
    /// </summary>
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    public class ForceAvUpdateCommand : IAppCommand, ICommandLineAction
    {
        private readonly ISchedulerServiceClient _scheduler;
        private readonly ITaskRunner _taskRunner;

        public ForceAvUpdateCommand(ISchedulerServiceClient scheduler, ITaskRunner taskRunner)
        {
            _scheduler = scheduler;
            _taskRunner = taskRunner;
        }

        public string Name => "ForceAvUpdateCommand";
        public CommandLineActionId ActionId => CommandLineActionId.ForceAvUpdate;

        public async Task ExecuteAsync(string parameter)
        {
            // The task id is looked up in Definitions.InternalTasks under TaskExecutor.AvUpdate.
            var runTaskArgs = new SchedulerTaskIdArgs
            {
                TaskId = Definitions.InternalTasks[TaskExecutor.AvUpdate],
                UpdateSchedule = true
            };

            // RunOnThreadPoolThread runs the scheduler call off the calling thread. Awaiting it
            // means the command finishes only when that call's task does.
            await _taskRunner.RunOnThreadPoolThread(() => _scheduler.RunTaskNow(runTaskArgs));
        }
    }
}
