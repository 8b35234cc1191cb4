/*
 * Update bridge settings: the endpoint address, an enabled flag, and a factory for request
 * commands.
 */
using System;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge;

public interface IUpdateBridgeConfiguration
{
    Uri UpdateBridgeUrl { get; }
    bool IsEnabled { get; }
    UpdateBridgeCommand CreateRequestCommand();
}
