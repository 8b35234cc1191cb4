namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    public enum BootOptimizationStage
    {
        /// <summary>
        /// The stages run in order from Optimization to Finished; Cancelling can interrupt them.
        /// </summary>
        None = 0,
        Optimization = 1,
        UpdateScheduler = 2,
        Finalizing = 3,
        Finished = 4,
        Cancelling = 5
    }
}
