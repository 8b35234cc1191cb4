/*
 * Turns an update bridge response into an optional update description.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge;

public interface IUpdateInfoFactory
{
    Maybe<UpdateInfo> Create(UpdateBridgeResponse response);
}
