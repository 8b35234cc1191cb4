/*
 * Answers whether free disk space covers a required number of bytes.
 */
namespace Dalrotia.Spotlight.Common.Updater.Utils;

public interface IDiskSpaceMonitor
{
    bool HasEnoughFreeSpace(long requiredBytes);
}
