/*
 * Supplies the external pipe name from the ExternalNamedPipe value under the product registry key,
 * falling back to a built-in default name when that value is absent.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication
{
    using DryIocAttributes;
    using Spotlight.Common.Interface.Backends;
    using Spotlight.Common.Utils;

    [ExportEx(typeof(IExternalCommunicationPipeNameProvider))]
    public class ExternalCommunicationPipeNameProvider : IExternalCommunicationPipeNameProvider
    {
        private readonly IRegistry _registry;

        public ExternalCommunicationPipeNameProvider(IRegistry registry)
        {
            _registry = registry;
        }

        /// <summary>
        /// The registry is read on every access; the listener factory reads it once, in its
        /// constructor.
        /// </summary>
        public string PipeName => _registry.GetValue(ProductDefinitions.RegKey, "ExternalNamedPipe", "Dalrotia.ExternalCommunicationTaskPipe").ToString();
    }
}
