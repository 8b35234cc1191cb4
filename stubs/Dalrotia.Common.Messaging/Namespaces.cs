// Replaces the namespaces of Dalrotia.Common.Messaging that its one caller (037's WebContentWindow) imports; it uses none of their types, so each holds only an internal mark that makes the namespace exist.
namespace Dalrotia.Common.Messaging.Interfaces
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Common.Messaging.Requests
{
    internal static class NamespaceMark
    {
    }
}
