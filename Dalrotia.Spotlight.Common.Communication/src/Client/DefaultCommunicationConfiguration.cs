/*
 * Supplies the pipe name from ProductDefinitions.HostConnectionPipeName and is registered through
 * DryIoc attributes as an ICommunicationConfiguration.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Common.Communication.Client
{
    [ExportEx(typeof(ICommunicationConfiguration), IfAlreadyExported.AppendNotKeyed)]
    public class DefaultCommunicationConfiguration : ICommunicationConfiguration
    {
        public string PipeName => ProductDefinitions.HostConnectionPipeName;
    }
}
