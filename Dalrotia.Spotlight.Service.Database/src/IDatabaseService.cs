/*
 * Declares a disposable document store whose collections are addressed by name. It can list and
 * read collections, query them with a predicate expression, rewrite or upsert items, delete by
 * integer id, by predicate or a whole collection, and shrink the store.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using LiteDB;

namespace Dalrotia.Spotlight.Service.Database
{
    public interface IDatabaseService : IDisposable
    {
        List<string> GetCollectionNames();
        List<T> GetCollection<T>(string collectionName);
        List<T> Find<T>(string collectionName, Expression<Func<T, bool>> expression);

        bool CreateOrRewriteCollection<T>(string collectionName, IEnumerable<T> items);
        bool UpdateOrInsertList<T>(string collectionName, IEnumerable<T> items);
        bool UpdateOrInsert<T>(string collectionName, T item);

        bool Delete<T>(string collectionName, int id);

        bool Delete<T>(string collectionName, Expression<Func<T, bool>> expression);
        bool DeleteCollection(string collectionName);

        void Shrink();
    }
}
