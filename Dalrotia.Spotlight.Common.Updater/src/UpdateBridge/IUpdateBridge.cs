/*
 * Source of update descriptions, returned as an enumerable sequence.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge;

public interface IUpdateBridge
{
    IEnumerable<UpdateInfo> GetUpdateInfos();
}
