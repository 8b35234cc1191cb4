// A namespace of this part that the worker (Tasks/CrashCollectionTask.cs) imports without using a type from
// it; it holds only an internal mark that makes the namespace exist.
namespace Dalrotia.Spotlight.Common.Telemetry.Exceptions
{
    internal static class NamespaceMark
    {
    }
}
