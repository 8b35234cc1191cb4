/*
 * Tries to start a tracker for an installer path and a postponed-event path.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Updater.Tracking;

internal interface IUpdateTrackerStarter
{
    Maybe<IUpdateTrackerProcess> TryStartFor(string installerExePath, string postponedEventPath);
}
