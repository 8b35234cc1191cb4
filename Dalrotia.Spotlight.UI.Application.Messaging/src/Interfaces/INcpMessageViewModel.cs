/*
 * View-model counterpart of the NCP message model. It adds the message id, native bridge, bridge
 * script, resource streams, alert position and window style to the messaging view model, together
 * with preparation tasks, window shown and closed hooks, and a settable telemetry suppression
 * flag.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Alert;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface INcpMessageViewModel : IMessagingViewModel, IClosedAware
    {
        string MessageId { get; }

        INativeBridge NativeBridge { get; }

        string PlatformBridgeScript { get; }

        IReadOnlyDictionary<string, Stream> ResourceStreams { get; }

        NcpAlertPosition AlertPosition { get; }

        AlertWindowStyle AlertWindowStyle { get; }
        
        void SetNativeBridgeCallbackInvoker(CallbackInvoker callbackInvoker);

        Task EnsurePlatformBridgeScriptReady();

        Task EnsureResourceStreamsReady();

        void OnWindowShown();
        
        Task OnWindowClosed();

        bool SuppressTelemetry { get; set; }
    }
}
