/*
 * Contract for a disposable model that drives one NCP message. It raises events for cancel, close,
 * position and style changes, display and minimize. It exposes a message id, a native bridge with
 * a settable callback invoker, a platform bridge script and named resource streams. Asynchronous
 * members prepare the script and the streams, execute a message by id and react to window close;
 * GetResponseTime returns an optional response time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Alert;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface INcpMessageModel : IDisposable
    {
        event EventHandler Cancelled;
        event EventHandler<CloseAlertEventArgs> Closed;
        event EventHandler<AlertPositionChangedEventArgs> AlertPositionChanged;
        event EventHandler<AlertWindowStyleChangedEventArgs> AlertWindowStyleChanged;
        event EventHandler<DisplayAlertEventArgs> Displayed;
        event EventHandler<EventArgs> Minimized;

        string MessageId { get; }

        INativeBridge NativeBridge { get; }

        string PlatformBridgeScript { get; }

        IReadOnlyDictionary<string, Stream> ResourceStreams { get; }

        Task ExecuteMessage(string ncpMessageId);

        void SetNativeBridgeCallbackInvoker(CallbackInvoker callbackInvoker);

        Task EnsurePlatformBridgeScriptReady();

        Task EnsureResourceStreamsReady();

        Task OnWindowClosed();

        Maybe<NcpResponseTime> GetResponseTime();
    }
}
