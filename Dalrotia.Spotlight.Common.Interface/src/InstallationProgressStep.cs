/*
 * Install steps in order: Downloading 0, Installing 1, Completed 2.
 */
namespace Dalrotia.Spotlight.Common.Interface
{
    public enum InstallationProgressStep : int
    {
        Downloading = 0,
        Installing = 1,
        Completed = 2
    }
}
