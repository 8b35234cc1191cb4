using System;
using System.Threading.Tasks;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    public interface ISingleValueCachingPipeline<T>
    {
        Maybe<T> CreateAndAdd(Func<Maybe<T>> valueFactory);

        Task<Maybe<T>> CreateAndAddAsync(Func<Task<Maybe<T>>> valueFactory);

        /// <summary>
        /// The factory runs when nothing is stored or the predicate asks to update the stored
        /// value; its result replaces the stored value (None clears it).
        /// </summary>
        Maybe<T> GetOrUpdate(Func<T, bool> shouldUpdatePredicate, Func<Maybe<T>, Maybe<T>> valueFactory);

        Task<Maybe<T>> GetOrUpdateAsync(Func<T, bool> shouldUpdatePredicate, Func<Maybe<T>, Task<Maybe<T>>> valueFactory);
    }
}
