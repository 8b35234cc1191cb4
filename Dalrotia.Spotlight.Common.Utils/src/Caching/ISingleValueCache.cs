using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    /// <summary>
    /// A store that holds one value.
    /// </summary>
    public interface ISingleValueCache<T>
    {
        Maybe<T> Get();

        void Put(T value);

        void Clear();
    }
}
