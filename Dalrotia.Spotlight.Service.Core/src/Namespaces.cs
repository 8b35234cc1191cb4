// Namespace of this part that Service.ConnectServicesClient (Rest/Http/Logging/LoggingHttpMessageInvoker.cs) imports without using
// a type from it; it holds only an internal mark that makes the namespace exist.
namespace Dalrotia.Spotlight.Service.Core.Rest.Serialization
{
    internal static class NamespaceMark
    {
    }
}
