/*
 * A context that runs over a sequence of update descriptions handed in by its caller.
 */
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Updater;

public interface IUpdaterServiceContext
{
    void Run(IEnumerable<UpdateInfo> updateInfo);
}
