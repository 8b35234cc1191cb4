using System;

namespace Dalrotia.Spotlight.Common.Utils.Framework
{
    /// <summary>
    /// Converts a .Net framework release number to its associated version
    /// </summary>
    public interface IVersionConverter
    {
        /// <summary>
        /// Converts the specified release to version.
        /// </summary>
        /// <param name="release">The release.</param>
        /// <returns></returns>
        Version Convert(int release);
    }
}
