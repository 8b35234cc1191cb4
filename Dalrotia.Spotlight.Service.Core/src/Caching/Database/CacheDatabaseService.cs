/*
 * A key/value store of strings kept in a single LiteDB collection named "Cache". Every operation
 * first checks the corrupt flag and the disposed flag. It then holds a reference count for the
 * duration of the call, so Dispose can wait for calls already in progress before closing the
 * database. Writes and deletes go through SafeExecute, which on any exception disposes the
 * database and deletes its file; if that reset fails too, the store is marked corrupt and later
 * calls do nothing. Key predicates written over strings are rewritten to run against each stored
 * container's Key.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.DiskSpace;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Retries;
using Dalrotia.Spotlight.Service.Database;
using LiteDB;

namespace Dalrotia.Spotlight.Service.Core.Caching.Database
{
    public class CacheDatabaseService : DatabaseService, IPersistentStorage
    {
        private const string CollectionName = "Cache";

        private readonly IConditionAwaiter _conditionAwaiter;

        /// <summary>
        /// Once set, Get returns None and every SafeExecute operation returns at once; nothing in
        /// this class clears it again.
        /// </summary>
        private bool _isCorrupt;
        /// <summary>
        /// 0 while alive, 1 after Dispose; it is an int so Interlocked can swap and read it
        /// atomically.
        /// </summary>
        private int _isDisposed;
        /// <summary>
        /// Number of calls currently inside a database operation; Dispose polls until it is zero or
        /// below.
        /// </summary>
        private int _refCounter;

        public CacheDatabaseService(string dbFileName,
            Lazy<ITelemetryServiceHost> telemetryService,
            IFileSystemBackend fileSystemBackend,
            IDiskSpaceProvider diskSpaceProvider,
            IRetryPolicyFactory retryPolicyFactory,
            IConditionAwaiter conditionAwaiter) :
            base(dbFileName, telemetryService, fileSystemBackend, diskSpaceProvider, retryPolicyFactory)
        {
            _conditionAwaiter = conditionAwaiter;
        }

        public Maybe<string> Get(string key)
        {
            if (_isCorrupt)
            {
                return Maybe<string>.None;
            }

            ThrowIfDisposed();

            // Incremented only after ThrowIfDisposed, so a call that starts after disposal throws
            // instead of being counted.
            Interlocked.Increment(ref _refCounter);

            try
            {
                // A missing collection yields no value. Unlike SafeExecute, a failed read is only
                // logged and never resets the database.
                var cacheContainer = GetCollection(CollectionName)?.FindById(key);
                return cacheContainer?.Value;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Could not get value from collection: {CollectionName} by key {Key}.", CollectionName, key);
            }
            finally
            {
                Interlocked.Decrement(ref _refCounter);
            }

            return Maybe<string>.None;
        }

        /// <summary>
        /// Only Put creates the collection when it is absent; the delete operations skip a missing
        /// collection, since there is nothing to remove.
        /// </summary>
        public void Put(string key, string value) => SafeExecute(
            collection => { collection.Upsert(key, WrapValue(key, value)); },
            $"Could not put value into collection: {CollectionName} for key {key}.",
            createCollectionIfNotExists: true);

        public void Clear(string key) => SafeExecute(
            collection => { collection.Delete(key); },
            $"Could not remove value from collection: {CollectionName} by key {key}.");

        /// <summary>
        /// ConvertPredicate rewrites the string predicate so that it is evaluated against each
        /// document's Key.
        /// </summary>
        public void ClearMany(Expression<Func<string, bool>> keyPredicate) => SafeExecute(
            collection => { collection.DeleteMany(ConvertPredicate(keyPredicate)); },
            $"Could not remove value from collection: {CollectionName} by predicate keyPredicate.");

        public void ClearAll() => SafeExecute(
            collection => { collection.DeleteAll(); },
            $"Could not remove all values from collection: {CollectionName}.");

        protected override void Initialize()
        {
            base.Initialize();

            // If a round-trip write fails on startup, the whole collection is dropped, so the
            // cache starts empty.
            if (Database != null && TestWrite() == false)
            {
                Database?.DropCollection(CollectionName);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Exchange lets only the first caller proceed, even when called concurrently; any
            // later call returns immediately.
            bool firstTimeDisposed = Interlocked.Exchange(ref _isDisposed, 1) == 0;

            if (firstTimeDisposed == false)
                return;

            // Polls every 50 ms for up to 10 seconds for in-progress calls to finish. On timeout,
            // base.Dispose is skipped and the database is left open.
            bool waitResult = _conditionAwaiter.Await(() => _refCounter <= default(int),
                TimeSpan.FromSeconds(10),
                TimeSpan.FromMilliseconds(50));

            if (waitResult)
            {
                base.Dispose(disposing);
            }
        }

        protected override bool IsValidDatabase() => true;

        private void SafeExecute(Action<ILiteCollection<DataContainer>> action, string errorMessage, bool createCollectionIfNotExists = false)
        {
            if (_isCorrupt)
            {
                return;
            }

            ThrowIfDisposed();

            Interlocked.Increment(ref _refCounter);

            try
            {
                var collection = GetCollection(CollectionName, createCollectionIfNotExists);
                if (collection != null)
                {
                    action(collection);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "{ErrorMessage}", errorMessage);
                // Any failure in a write or delete is treated as damage: all cached entries are
                // discarded with the file.
                ResetDatabase();
            }
            finally
            {
                Interlocked.Decrement(ref _refCounter);
            }
        }

        private ILiteCollection<DataContainer> GetCollection(string collectionName, bool createIfNotExists = false)
        {
            if (!CheckDatabase())
            {
                Logger.Error("Could not connect to the database");
                return null;
            }

            // Without createIfNotExists, a missing collection gives null instead of being created.
            if (!Database.CollectionExists(collectionName) && !createIfNotExists)
            {
                return null;
            }

            var collection = Database.GetCollection<DataContainer>(collectionName, BsonAutoId.ObjectId);

            if (collection == null)
            {
                Logger.Error($"Could not get or create collection {CollectionName}");
            }

            return collection;
        }

        private bool TestWrite()
        {
            // A fresh GUID key cannot collide with a real entry. The test entry is deleted only
            // when both the write and the read-back succeeded.
            string randomKey = Guid.NewGuid().ToString();
            try
            {
                var collection = Database.GetCollection<DataContainer>(CollectionName, BsonAutoId.ObjectId);
                bool result = collection.Upsert(randomKey, WrapValue(randomKey, "Sample"))
                              && collection.FindById(randomKey)?.Value == "Sample";

                if (result)
                {
                    collection.Delete(randomKey);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Failed test write to collection {CollectionName}");
                return false;
            }
        }

        private void ResetDatabase()
        {
            try
            {
                // The open database is disposed before its file is deleted. Any exception in these
                // steps marks the store corrupt instead of propagating.
                Database?.Dispose();
                Database = null;
                File.Delete(DbFileName);
                CheckDatabase();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to reset the cache database");
                _isCorrupt = true;
            }
        }

        private void ThrowIfDisposed()
        {
            // With value and comparand both 1 the field never changes, so this acts as an atomic
            // read of the disposed flag.
            if (Interlocked.CompareExchange(ref _isDisposed, value: 1, comparand: 1) == 1)
                throw new ObjectDisposedException(nameof(CacheDatabaseService));
        }

        private static DataContainer WrapValue(string key, string value) => new DataContainer {Key = key, Value = value};

        private static Expression<Func<DataContainer, bool>> ConvertPredicate(Expression<Func<string, bool>> keyPredicate)
        {
            // Example: key => key.StartsWith("/apps/") becomes container =>
            // container.Key.StartsWith("/apps/"), with the container as the new parameter.
            Expression<Func<DataContainer, string>> dataContainerExpression = container => container.Key;
            Expression<Func<DataContainer, bool>> convertedPredicate = Expression.Lambda<Func<DataContainer, bool>>(
                new ReplaceVisitor(keyPredicate.Parameters[0], dataContainerExpression.Body).Visit(keyPredicate.Body),
                dataContainerExpression.Parameters[0]);

            return convertedPredicate;
        }

        private class DataContainer
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        private class ReplaceVisitor : ExpressionVisitor
        {
            private readonly Expression _left;
            private readonly Expression _right;

            public ReplaceVisitor(Expression left, Expression right)
            {
                _left = left;
                _right = right;
            }

            /// <summary>
            /// Expression does not override Equals, so this is reference equality: only the
            /// original lambda parameter node is swapped for container.Key. All other nodes are
            /// visited normally.
            /// </summary>
            public override Expression Visit(Expression node) => !_left.Equals(node) ? base.Visit(node) : _right;
        }
    }
}
