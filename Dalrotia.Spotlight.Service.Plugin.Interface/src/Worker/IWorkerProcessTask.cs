/*
 * Declares a worker task with an integer-returning Run over arguments, and a Cancel.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Interface.Worker
{
    public interface IWorkerProcessTask
    {
        int Run(string[] args);

        void Cancel();
    }
}
