/*
 * The T of SendCallbackCommand appears only in the return type, so C# cannot infer it; each call
 * names it, as in SendCallbackCommand<string>(args). MessageUpdated reports message changes.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface INcpServiceBase
    {
        event EventHandler<NcpMessageUpdatedEventArgs> MessageUpdated;

        NcpResponse<T> SendCallbackCommand<T>(NcpSendCommandArgs args);
    }
}
