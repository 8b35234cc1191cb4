/*
 * Disposable tracker process handle that can wait, with a timeout, for the tracked process.
 */
using System;

namespace Dalrotia.Spotlight.Common.Updater.Tracking;

internal interface IUpdateTrackerProcess : IDisposable
{
    bool WaitForTrackedProcess(TimeSpan timeout);
}
