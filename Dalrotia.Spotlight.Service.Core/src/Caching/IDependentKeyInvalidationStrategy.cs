/*
 * Declares optional key predicates, positive and negative, for a cache key, in the expression form
 * that IPersistentStorage.ClearMany accepts.
 */
using System;
using System.Linq.Expressions;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Caching
{
    public interface IDependentKeyInvalidationStrategy
    {
        Maybe<Expression<Func<string, bool>>> GetDependentKeyPredicate(ICacheKey key);

        Maybe<Expression<Func<string, bool>>> GetNegativeDependentKeyPredicate(ICacheKey key);
    }
}
