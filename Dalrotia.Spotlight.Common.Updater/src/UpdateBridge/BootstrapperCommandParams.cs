/*
 * Marks bootstrapper update requests with a data contract type that adds no fields to the shared
 * base parameters.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    /// <inheritdoc />
    [DataContract]
    public class BootstrapperCommandParams : CommandParams
    {
        public BootstrapperCommandParams()
        {
        }
    }
}
