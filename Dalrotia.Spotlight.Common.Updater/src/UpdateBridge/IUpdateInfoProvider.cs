/*
 * Returns update descriptions through Get or GetCached, each as a read-only collection.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge;

public interface IUpdateInfoProvider
{
    IReadOnlyCollection<UpdateInfo> Get();
    IReadOnlyCollection<UpdateInfo> GetCached();
}
