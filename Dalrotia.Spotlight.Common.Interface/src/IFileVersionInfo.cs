/*
 * Read-only product name and version, file version and description for one file.
 */
namespace Dalrotia.Spotlight.Common.Interface
{
    public interface IFileVersionInfo
    {
        string ProductName { get; }
        string ProductVersion { get; }
        string FileVersion { get; }
        string FileDescription { get; }
    }
}
