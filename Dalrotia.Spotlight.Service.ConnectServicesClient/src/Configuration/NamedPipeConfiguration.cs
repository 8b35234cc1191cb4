/*
 * Supplies a fixed name for the ACP server's named pipe, which is the same on every access.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration
{
    [ExportEx(typeof(NamedPipes.Endpoint.INamedPipeConfiguration))]
    public class NamedPipeConfiguration : NamedPipes.Endpoint.INamedPipeConfiguration
    {
        /// <inheritdoc />
        public string AcpServerPipeName => "Dalrotia.Launcher.AcpNamedPipe";
    }
}
