/*
 * Exposes scheduler data and a clearable execution-running flag.
 */
namespace Dalrotia.Oxygen.Ncp.Db
{
    public interface ISchedulerRecord
    {
        bool IsExecutionRunning { get; }

        SchedulerData SchedulerData { get; }

        void ClearExecutionRunning();
    }
}
