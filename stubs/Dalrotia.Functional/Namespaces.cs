// Replaces the parts of the maker's Dalrotia.Functional library that the code names but calls nothing from.

namespace Dalrotia.Functional
{
    /// <summary>A service that runs work and reports its status as TStatus; named by using aliases only.</summary>
    public interface IExecutionService<TStatus>
    {
    }
}

// The code imports these namespaces but uses no member of them; each holds one empty type so that
// the using lines resolve.
namespace Dalrotia.Functional.AsyncUtils
{
    internal static class NamespaceMarker
    {
    }
}

namespace Dalrotia.Functional.Extensions.Option
{
    internal static class NamespaceMarker
    {
    }
}

namespace Dalrotia.Functional.Logger
{
    internal static class NamespaceMarker
    {
    }
}

namespace Dalrotia.Functional.Side
{
    internal static class NamespaceMarker
    {
    }
}

namespace Dalrotia.Functional.Utils
{
    internal static class NamespaceMarker
    {
    }
}
