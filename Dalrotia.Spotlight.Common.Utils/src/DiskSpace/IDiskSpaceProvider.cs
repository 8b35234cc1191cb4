namespace Dalrotia.Spotlight.Common.Utils.DiskSpace
{
    /// <summary>
    /// Interface used to free up space on SSD drive.
    /// </summary>
    public interface IDiskSpaceProvider
    {
        /// <summary>
        /// Frees up the space.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns>if cleanup is need</returns>
        bool FreeUpSpace(long size);
    }
}
