namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Interfaces
{
    public interface ISchedulerTester
    {
        void MarkSchedulerWorks();

        bool CheckIfSchedulerWorks();
    }
}
