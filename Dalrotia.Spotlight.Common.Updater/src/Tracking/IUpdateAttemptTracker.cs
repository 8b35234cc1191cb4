/*
 * Records the outcome of an update attempt per component and attaches named details to it.
 */
namespace Dalrotia.Spotlight.Common.Updater.Tracking;

internal interface IUpdateAttemptTracker
{
    void Track(string componentId, ExitCode result);
    void AddAttemptInformation(string name, string information);
}
