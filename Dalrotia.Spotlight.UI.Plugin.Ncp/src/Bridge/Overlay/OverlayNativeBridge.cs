/*
 * COM-visible wrapper that exposes a native bridge to script running in the embedded browser and
 * forwards every call and argument unchanged. Its constructor is private, so instances come only
 * from Wrap.
 */
using System.Runtime.InteropServices;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay
{
    /// <summary>
    /// AutoDual generates a dual class interface, so script can reach the public members by late
    /// binding through IDispatch as well as by early binding.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public sealed class OverlayNativeBridge : IOverlayNativeBridge
    {
        private readonly INativeBridge _nativeBridge;

        private OverlayNativeBridge(INativeBridge nativeBridge)
        {
            _nativeBridge = nativeBridge;
        }

        public static OverlayNativeBridge Wrap(INativeBridge nativeBridge) => new OverlayNativeBridge(nativeBridge);

        public string ProcessSync(string api, string inputArgs) => _nativeBridge.ProcessSync(api, inputArgs);

        public void ProcessAsync(string api, string inputArgs, object callback) =>
            _nativeBridge.ProcessAsync(api, inputArgs, callback);

        public void SetCallbackInvoker(CallbackInvoker callbackInvoker) =>
            _nativeBridge.SetCallbackInvoker(callbackInvoker);

        public void SetDisplayContext(DisplayContext context) => _nativeBridge.SetDisplayContext(context);

        public void SetMessageId(string messageId) => _nativeBridge.SetMessageId(messageId);
    }
}
