/*
 * Extends IOpswatSdkService with one more event, ApiMethodCalling, which carries plain EventArgs.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    public interface IOpswatSdkServiceHost : IOpswatSdkService
    {
        event EventHandler<EventArgs> ApiMethodCalling;
    }
}
