/*
 * Options that LoadFromArgs fills from command-line arguments; they expose the run mode and the
 * version-check skip flag.
 */
namespace Dalrotia.Spotlight.Common.Updater.Utils;

public interface IProgramOptions
{
    void LoadFromArgs(string[] args);
    bool SkipVersionCheck { get; }

    UpdaterRunMode RunMode { get; }
}
