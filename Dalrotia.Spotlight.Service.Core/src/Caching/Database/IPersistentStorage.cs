/*
 * Declares a string key-value store with optional reads. ClearMany takes an expression tree, so an
 * implementation can translate the key predicate rather than just invoke it.
 */
using System;
using System.Linq.Expressions;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Caching.Database
{
    public interface IPersistentStorage
    {
        Maybe<string> Get(string key);

        void Put(string key, string value);

        void Clear(string key);

        void ClearMany(Expression<Func<string, bool>> keyPredicate);

        void ClearAll();
    }
}
