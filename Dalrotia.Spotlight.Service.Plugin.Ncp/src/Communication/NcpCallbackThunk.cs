using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Communication
{
    /// <summary>
    ///     Instance sent to clients, which allows them to generate commands to the NCP;
    ///     Actually sends them via the real callback end-point
    /// </summary>
    [ExportEx(typeof(INcpCallbackThunk))]
    [ExportEx(typeof(INcpCallbackThunkSetup))]
    internal sealed class NcpCallbackThunk : INcpCallbackThunk, INcpCallbackThunkSetup
    {
        /// <summary>
        /// Stays null until SetCallback is called.
        /// </summary>
        private INcpProductCallback _callback;
        
        /// <summary>
        /// Returns null while no callback is set, so callers must handle a null reply.
        /// </summary>
        public MessageBase<T> SendCommand<T>(MessageBase args)
        {
           return _callback?.SendCommand<T>(args);
        }

        /// <summary>
        /// A later call replaces the earlier callback.
        /// </summary>
        public void SetCallback(INcpProductCallback callback)
        {
            _callback = callback;
        }
    }

    /// <summary>
    ///     Interface for initializing the Callback thunk
    /// </summary>
    internal interface INcpCallbackThunkSetup
    {
        void SetCallback(INcpProductCallback callback);
    }
    
    /// <summary>
    ///     Used internally to send commands via the thunk
    /// </summary>
    internal interface INcpCallbackThunk
    {
        MessageBase<T> SendCommand<T>(MessageBase args);
    }
}
