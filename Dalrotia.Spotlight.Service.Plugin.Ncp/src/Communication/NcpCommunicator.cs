using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Communication
{
    /// <summary>
    ///     Instance sent to clients, which allows them to communicate with the NCP (which is inside Service.Plugin).
    /// </summary>
    [ExportEx(typeof(INcpCommunicator))]
    [ExportEx(typeof(INcpCommunicatorSetup))]
    internal sealed class NcpCommunicator : INcpCommunicator, INcpCommunicatorSetup
    {
        /// <summary>
        /// Stays null until SetNcpHandler is called.
        /// </summary>
        private INcpService _service;

        /// <summary>
        /// Returns null while no service is set, so callers must handle a null reply.
        /// </summary>
        public MessageBase<T> SendCommand<T>(MessageBase args)
        {
            return _service?.SendCommand<T>(args);
        }

        /// <summary>
        /// A later call replaces the earlier service.
        /// </summary>
        public void SetNcpHandler(INcpService service)
        {
            _service = service;
        }
    }

    /// <summary>
    ///     Internal instance that is initialized with the NCP instance
    /// </summary>
    internal interface INcpCommunicatorSetup
    {
        void SetNcpHandler(INcpService service);
    }
    
    /// <summary>
    ///     Used internally to send commands
    /// </summary>
    internal interface INcpCommunicator
    {
        MessageBase<T> SendCommand<T>(MessageBase args);
    }
}
