/*
 * Factory that produces an IFileVersionInfo for the file at a given path.
 */
namespace Dalrotia.Spotlight.Common.Interface
{
    public interface IFileVersionInfoFactory
    {
        IFileVersionInfo GetFileVersionInfo(string filePath);
    }
}
