namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    public enum BootOptimizationStage
    {
        /// <summary>
        /// The stages run in order from OptimizingStartupItems to Finished; UserCancelRequested can interrupt them.
        /// </summary>
        NotStarted = 0,
        OptimizingStartupItems = 1,
        PostOptimizing = 2,
        FinalAdjustments = 3,
        Finished = 4,
        UserCancelRequested = 5
    }
}
