namespace Dalrotia.Spotlight.Common.Utils.DiskSpace
{
    /// <summary>
    /// interface for FreeUpSpaceStrategy
    /// </summary>
    internal interface IFreeUpSpaceStrategy
    {
        /// <summary>
        /// Gets the cleanup potential.
        /// </summary>
        /// <returns></returns>
        long GetCleanupPotential();

        /// <summary>
        /// Frees up space strategies.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        long FreeUpSpace(long size);
    }
}
