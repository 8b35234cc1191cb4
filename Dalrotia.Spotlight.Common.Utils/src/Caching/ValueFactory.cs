using System.Threading.Tasks;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    /// <summary>
    /// Produces the value for a cache miss. It receives the stale (expired but still kept) value,
    /// if any, and returns None when it has nothing to store.
    /// </summary>
    public delegate Maybe<T> ValueFactory<T>(Maybe<T> staleValue);

    public delegate Task<Maybe<T>> AsyncValueFactory<T>(Maybe<T> staleValue);
}
