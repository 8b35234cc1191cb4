using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Icons
{
    /// <summary>
    /// Failure is expressed as an empty Maybe rather than null, despite the wording below.
    /// </summary>
    public interface IIconExtractor
    {
        /// <summary>
        /// Gets the icon for a given file name.
        /// </summary>
        /// <param name="filePath">Path to the file.</param>
        /// <returns>Returns icon as byte[] on success otherwise null.</returns>
        Maybe<byte[]> GetIcon(string filePath);
    }
}
