/*
 * Serves optimizer scan results, stored in one database per backend, to a client over the host
 * communication service: it reads categories and their items and writes checked states back for
 * whole categories or single items. Requests return Ok at once, and the heavy work runs on
 * Task.Run workers that report back through events, which the constructor forwards to the client.
 * A category-id-to-backend map, filled lazily, routes each request to its database, and every
 * GetDatabase call is paired with a ReleaseDatabase call. Bulk check writes go through a queue
 * drained by one worker. Two manual-reset events keep item queries and those writes from
 * overlapping, and _runningJobsCount drives GetStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer
{
    /// <summary>
    /// Exported to the DryIoc container as IResultItemsServiceHost, so consumers resolve it through
    /// that interface.
    /// </summary>
    [ExportEx(typeof(IResultItemsServiceHost))]
    public sealed class HostResultItemsService : HostBaseService,
        IResultItemsServiceHost, IDisposable
    {
        #region Construction&Destruction

        /// <summary>
        /// The two subscriptions relay each finished event raised by a worker task to the client
        /// through SendEvent, using the event name as the message name.
        /// </summary>
        public HostResultItemsService(IHostCommunicationService communicationService
            , IDatabaseProvider dbProvider)
            : base(communicationService)
        {
            _dbProvider = dbProvider;

            QueryCategoriesFinished += (sender, response)
                => SendEvent(nameof(QueryCategoriesFinished), response);

            QueryItemsFinished += (sender, response)
                => SendEvent(nameof(QueryItemsFinished), response);
        }

        /// <summary>
        /// Cancels a pending item query and a running selection worker. It then waits up to
        /// StopThreadTimeoutSeconds (30 s) on the matching end event before disposing each token
        /// source, and finally disposes the injected database provider.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_cancelQueryItemsTokenSource != null)
                {
                    _cancelQueryItemsTokenSource.Cancel();
                    // let's make sure it's done to avoid assertion issues during destructor run
                    _queryingItemsEnd.WaitOne(TimeSpan.FromSeconds(StopThreadTimeoutSeconds));
                    _cancelQueryItemsTokenSource.Dispose();
                }

                if (_cancelSelectItemsTokenSource != null)
                {
                    _cancelSelectItemsTokenSource.Cancel();
                    // let's make sure it's done to avoid assertion issues during destructor run
                    _selectingItemsEnd.WaitOne(TimeSpan.FromSeconds(StopThreadTimeoutSeconds));
                    _cancelSelectItemsTokenSource.Dispose();
                }

                // The provider is disposed here too, so no request can be served by this instance
                // after Dispose.
                _dbProvider.Dispose();
            }
            catch (ObjectDisposedException)
            {
                // suppress random exceptions during destruction
            }
        }
        #endregion

        #region Properties
        // client name sent to the communication service that's used to build the service names
        protected override Type ClientServiceType
            => typeof(IResultItemsServiceClient);
        #endregion

        #region Events
        public event EventHandler<QueryCategoriesResponseArgs> QueryCategoriesFinished;
        public event EventHandler<QueryCategoryItemsResponseArgs> QueryItemsFinished;
        #endregion

        #region Requests
        /// <summary>
        /// Clears the category map so GetCategoryList rebuilds it from the current database
        /// contents, then gathers categories from every backend except None on a worker. The call
        /// returns Ok before any category is read.
        /// </summary>
        public DefaultResponse QueryCategories(QueryCategoriesArgs args)
        {
            lock (_synchObject)
            {
                _categoryBackendMap.Clear();
            }

            Task.Run(() =>
            {
                // The increment and the matching decrement keep GetStatus at StillBusy while this
                // worker runs.
                Interlocked.Increment(ref _runningJobsCount);

                var categories = new List<ResultCategory>();
                try
                {
                    foreach (ResultItemBackend item in Enum.GetValues(typeof(ResultItemBackend)))
                    {
                        if (item == ResultItemBackend.None)
                        {
                            continue;
                        }

                        categories.AddRange(GetCategoryList(item));
                    }

                    // Free keeps only ids in _freeCategories, for example SYSTEM_TEMP, and Paid
                    // keeps all others. Any other subset value leaves the full list.
                    switch (args.Subset)
                    {
                        case CategoriesSubset.Free:
                            categories = categories
                                .Where(item => _freeCategories.Contains(item.CategoryId))
                                .ToList();
                            break;
                        case CategoriesSubset.Paid:
                            categories = categories
                                .Where(item => !_freeCategories.Contains(item.CategoryId))
                                .ToList();
                            break;
                    }
                }
                catch(Exception ex)
                {
                    _logger.Error(ex, "Failed to query categories for {Subset}", args.Subset);
                }

                // Raised outside the try, so the client gets the event even after an exception,
                // with the categories gathered up to that point, possibly none.
                QueryCategoriesFinished?.Invoke(this,
                    new QueryCategoriesResponseArgs {Categories = categories});

                Interlocked.Decrement(ref _runningJobsCount);
            });

            return new DefaultResponse { Response = EResponse.Ok };
        }

        /// <summary>
        /// Each call cancels the previous query's token source and installs a fresh one under the
        /// lock. The worker gets its own local copy, so it is judged by its own request even after
        /// a newer call replaces the field. The token is passed to Task.Run so a request superseded
        /// before it starts never runs.
        /// </summary>
        public DefaultResponse QueryItems(CategoryArgs args)
        {
            _logger.Debug("Starting to query items");

            CancellationTokenSource cancelQueryItemsTokenSource;
            lock (_synchObject)
            {
                _cancelQueryItemsTokenSource?.Cancel();
                _cancelQueryItemsTokenSource = cancelQueryItemsTokenSource = new CancellationTokenSource();
            }

            Task.Run(() => 
            {
                DoQueryItems(args.CategoryId, cancelQueryItemsTokenSource);
            }, cancelQueryItemsTokenSource.Token);

            return new DefaultResponse { Response = EResponse.Ok };
        }

        /// <summary>
        /// Builds the map if it is still empty, then queues a whole-category write. Ok means the
        /// write was queued, not that it is stored. An unknown category id yields Error.
        /// </summary>
        public DefaultResponse SetAllCategoryItemsChecked(SetCategoryCheckedArgs args)
        {
            var returnResult = false;
            if (_categoryBackendMap.Any() == false)
            {
                BuildCollectionNamesList();
            }
            if (_categoryBackendMap.ContainsKey(args.CategoryId))
            {
                lock (_synchObject)
                {
                    SetAllCategoryItemsCheckedAsync(args.CategoryId, args.Value);
                }

                returnResult = true;
            }
            else
            {
                _logger.Error("No collection found for the category {CategoryId}", args.CategoryId);
            }

            return new DefaultResponse { Response = returnResult ? EResponse.Ok : EResponse.Error };
        }

        /// <summary>
        /// When a category already has a queued selection, another whole-category write is queued
        /// behind it. Otherwise only the collection's common flag is stored, and the item rows stay
        /// untouched until DoQueryItems or SetItemChecked apply that flag. Unknown ids are logged
        /// and skipped, and the response is always Ok.
        /// </summary>
        public DefaultResponse SetCategoriesChecked(SetCategoriesCheckedArgs args)
        {
            if (_categoryBackendMap.Any() == false)
            {
                BuildCollectionNamesList();
            }

            foreach(var (categoryId, @checked) in args.CategoriesChecked)
            {
                if (_categoryBackendMap.ContainsKey(categoryId))
                {
                    var itemBackend = _categoryBackendMap[categoryId];

                    lock (_synchObject)
                    {
                        // GetCollectionChecked reads a queued entry before the stored flag, so a
                        // stored flag alone would stay hidden behind the queued write. Queuing
                        // keeps the newest request last.
                        if (IsItemsSelectionQueued(categoryId))
                        {
                            SetAllCategoryItemsCheckedAsync(categoryId, @checked);
                            continue; // it's all we can do at this point
                        }

                        SetCollectionChecked(itemBackend, categoryId, @checked);
                    }
                }
                else
                {
                    _logger.Error("No collection found for the category {CategoryId}", categoryId);
                }
            }

            return new DefaultResponse { Response = EResponse.Ok };
        }

        /// <summary>
        /// Blocks without a timeout until any running item query ends, then works under the lock.
        /// </summary>
        public DefaultResponse SetItemChecked(SetItemCheckedArgs args)
        {
            if (_categoryBackendMap.Any() == false)
            {
                BuildCollectionNamesList();
            }
            if (_categoryBackendMap.ContainsKey(args.CategoryId) == false)
            {
                _logger.Error("No collection found for the category {CategoryId}", args.CategoryId);
                return new DefaultResponse { Response = EResponse.Error };
            }

            // wait for querying of items done
            _queryingItemsEnd.WaitOne();

            lock (_synchObject)
            {
                // get backend
                var itemBackend = _categoryBackendMap[args.CategoryId];

                var database = _dbProvider.GetDatabase(itemBackend, false);
                try
                {
                    // get item
                    var items = database.GetCollection<ResultItem>(args.CategoryId);
                    // An id not found in the collection yields Error; the finally below still
                    // releases the database.
                    var item = items.FirstOrDefault(it => it.Id == args.Id);
                    if (item == null)
                    {
                        return new DefaultResponse { Response = EResponse.Error };
                    }

                    // get collection checked state and maybe propagate it to children items
                    var collectionCheckedState = GetCollectionChecked(itemBackend, args.CategoryId);
                    // A non-null common flag is first written into every item, then the requested
                    // item is overridden. For example, with the flag true and a request to uncheck
                    // item 5, all items become true, item 5 becomes false, the flag becomes null
                    // (mixed), and the whole list is queued as one write.
                    if (collectionCheckedState.HasValue)
                    {
                        // propagate collection checked state to all items stored in the db 
                        items.ForEach(it => it.Checked = collectionCheckedState.Value);

                        // set requested checked state to the specific item
                        item.Checked = args.Value;

                        // nullify ALL state in collection
                        SetCollectionChecked(itemBackend, args.CategoryId, null);
                        SetCategoryItemsCheckedAsync(args.CategoryId, items);
                    }
                    else
                    {
                        // set requested checked state to the specific item
                        item.Checked = args.Value;

                        // A selection already queued for this category would rewrite the items
                        // later, so the single item is queued behind it instead of being written
                        // now.
                        if (IsItemsSelectionQueued(args.CategoryId))
                        {
                            SetCategoryItemsCheckedAsync(args.CategoryId, new List<ResultItem> {item});
                        }
                        else
                        {
                            database.UpdateOrInsert(args.CategoryId, item);
                        }
                    }
                }
                finally
                {
                    _dbProvider.ReleaseDatabase(itemBackend, _releaseDelay);
                }
            }

            return new DefaultResponse { Response = EResponse.Ok };
        }

        /// <summary>
        /// Reports StillBusy while any category query, item query or selection worker counted in
        /// _runningJobsCount is running, and Ready otherwise.
        /// </summary>
        public DefaultResponse GetStatus()
        {
            lock (_synchObject)
            {
                return new DefaultResponse
                {
                    Response = _runningJobsCount > 0 ? EResponse.StillBusy : EResponse.Ready
                };
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Reads one backend's collections list and turns each entry into a ResultCategory summary.
        /// Each id is registered in the map only if absent, so when two backends share an id the
        /// first backend visited keeps it.
        /// </summary>
        private IEnumerable<ResultCategory> GetCategoryList(ResultItemBackend itemBackend)
        {
            var resultCategories = new List<ResultCategory>();

            lock (_synchObject)
            {
                var itemsCollection = GetCollectionsList(itemBackend);
                var database = _dbProvider.GetDatabase(itemBackend, false);
                try
                {
                    foreach (var categoryItem in itemsCollection)
                    {
                        var category = GetResultCategory(database, itemBackend, categoryItem);
                        resultCategories.Add(category);
                        if (!_categoryBackendMap.ContainsKey(category.CategoryId))
                        {
                            _categoryBackendMap.Add(category.CategoryId, itemBackend);
                        }
                    }
                }
                finally
                {
                    // release database
                    _dbProvider.ReleaseDatabase(itemBackend, _releaseDelay);
                }
            }

            return resultCategories;
        }

        /// <summary>
        /// Reads the "CollectionsList" collection of a backend's database. Each entry names a
        /// category collection, its item type and an optional common checked flag. The database is
        /// released with the 3 s _releaseDelay.
        /// </summary>
        private List<ResultItemsCollectionInfo> GetCollectionsList(ResultItemBackend itemBackend)
        {
            var database = _dbProvider.GetDatabase(itemBackend, false);
            try
            {
                return database.GetCollection<ResultItemsCollectionInfo>(ResultCategoriesList);
            }
            finally
            {
                _dbProvider.ReleaseDatabase(itemBackend, _releaseDelay);
            }
        }

        /// <summary>
        /// Runs on a worker task. It waits for the queued selection writes to finish so it never
        /// reads a collection that is half rewritten. While it runs it holds _queryingItemsEnd
        /// reset, which makes SelectCategoryItems and SetItemChecked wait for it. It is judged by
        /// the token source of its own request, which a newer QueryItems call cancels.
        /// </summary>
        private void DoQueryItems(string categoryId, CancellationTokenSource cancelQueryItemsTokenSource)
        {
            _logger.Debug("Starting to do query items");

            Maybe<QueryCategoryItemsResponseArgs> output;

            Interlocked.Increment(ref _runningJobsCount);

            // Waits for queued selection writes to finish before resetting the query event, so a
            // selection worker blocked on that event is not left waiting while writes are still
            // pending.
            _selectingItemsEnd.WaitOne();
            _queryingItemsEnd.Reset();

            // assume we failed
            output = Maybe.None;
            try
            {
                if (_categoryBackendMap.Any() == false)
                {
                    BuildCollectionNamesList();
                }
                if (_categoryBackendMap.ContainsKey(categoryId))
                {
                    var itemBackend = _categoryBackendMap[categoryId];

                    _logger.Debug("Querying category {Category}", categoryId);

                    var items = _dbProvider.GetDatabase(itemBackend, false)
                        .GetCollection<ResultItem>(categoryId);
                    // let's release db asap
                    _dbProvider.ReleaseDatabase(itemBackend, _releaseDelay);

                    // The common flag changes only the returned items and is not written back. For
                    // example, a flag of false returns every item unchecked even where its stored
                    // row is checked.
                    var commonCheckState = GetCollectionsList(itemBackend)
                                           .FirstOrDefault(it => it.Name == categoryId)?.Checked;
                    if (commonCheckState != null)
                    {
                        // propagate collection checked state to all items stored in the db
                        items.ForEach(it => it.Checked = commonCheckState.Value);
                    }

                    // A superseded request returns here without raising an event; the finally
                    // still disposes its source and signals the end event.
                    if (cancelQueryItemsTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    // The backend of the first item decides for the whole list. For the Service
                    // backend, each item is treated as a BootResultItem, and its stored Icon value
                    // is replaced by what FileUtils.GetFileIcon returns for it.
                    if (items[0].Backend == ResultItemBackend.Service)
                    {
                        items.ForEach(item => ((BootResultItem) item).Icon =
                            FileUtils.GetFileIcon(((BootResultItem) item).Icon));
                    }

                    output = new QueryCategoryItemsResponseArgs {CategoryId = categoryId, Items = items};
                }
                else
                {
                    _logger.Error("No collection found for the category {CategoryId}", categoryId);
                }

                // The field is cleared only if it still holds this request's source, so a newer
                // request's source is left in place.
                lock (_synchObject)
                {
                    if (_cancelQueryItemsTokenSource != null && _cancelQueryItemsTokenSource == cancelQueryItemsTokenSource)
                    {
                        _cancelQueryItemsTokenSource = null;
                    }
                }
            }
            finally
            {
                // Runs on success, cancellation and exception alike, so the counter always drops
                // and threads waiting on _queryingItemsEnd are released.
                cancelQueryItemsTokenSource.Dispose();
                Interlocked.Decrement(ref _runningJobsCount);
                _queryingItemsEnd.Set();
            }

            _logger.Debug("Querying category {Category} done", categoryId);

            // The event is raised only when output holds a result; failures and unknown categories
            // send nothing.
            output.MatchSome(a => QueryItemsFinished?.Invoke(this, a));
        }

        /// <summary>
        /// Entry 0 of the queue is the one the worker is processing. If the queue is empty, a new
        /// token source is created and a worker started. If the head already targets this category
        /// with this value, the first opposite entry queued after it for the same category is
        /// dropped and nothing is added. For example, [(A,true),(A,false)] plus a new (A,true)
        /// becomes [(A,true)]. Otherwise a new entry is appended and reuses the item list of an
        /// opposite entry for the same category, if one exists, so the worker need not read it
        /// again.
        /// </summary>
        private void SetAllCategoryItemsCheckedAsync(string categoryId, bool value)
        {
            lock (_synchObject)
            {
                if (_selectionQueue.Any() == false)
                {
                    _cancelSelectItemsTokenSource = new CancellationTokenSource();
                    _selectionQueue.Add(new SelectInfo {CategoryId = categoryId, Value = value});
                    Task.Run(SelectCategoryItems, _cancelSelectItemsTokenSource.Token);
                    return;
                }

                // so the common selection query is running - check if we already queued for this "category" or "uncategory" operation
                var lastQueuedItemSelection = _selectionQueue[0];
                var alreadyInQueue = _selectionQueue
                    .Skip(1)
                    .FirstOrDefault(item => item.CategoryId == categoryId && item.Value == !value);

                // flush the last item from the queue if this selection is opposite to the new one
                if (lastQueuedItemSelection.CategoryId == categoryId && lastQueuedItemSelection.Value == value)
                {
                    if(alreadyInQueue != null)
                        _selectionQueue.Remove(alreadyInQueue);
                }
                else
                {
                    _selectionQueue.Add(new SelectInfo
                    {
                        CategoryId = categoryId,
                        Value = value,
                        Items = alreadyInQueue?.Items // share the cached collection if it's available
                    });
                }
            }
        }

        /// <summary>
        /// The single worker that drains _selectionQueue from the head. It waits for any item query
        /// to end, then holds _selectingItemsEnd reset. An entry with a Value sets every item to it
        /// and rewrites the whole collection. An entry with a null Value upserts its items as they
        /// are. An entry is removed only after its write, and the loop ends when the queue is
        /// empty.
        /// </summary>
        private void SelectCategoryItems()
        {
            // Captured once, because the field is set before Task.Run and is replaced only by a
            // later start after this worker has finished.
            var cancelTokenSource = _cancelSelectItemsTokenSource;
            var finished = false;

            Interlocked.Increment(ref _runningJobsCount);
            _queryingItemsEnd.WaitOne();

            _selectingItemsEnd.Reset();
            try
            {
                while (true)
                {
                    var selectInfo = _selectionQueue[0];
                    var itemBackend = _categoryBackendMap[selectInfo.CategoryId];
                    var database = _dbProvider.GetDatabase(itemBackend, false);
                    try
                    {
                        if (selectInfo.Items == null)
                        {
                            selectInfo.Items = database.GetCollection<ResultItem>(selectInfo.CategoryId);
                        }

                        if (cancelTokenSource.IsCancellationRequested)
                            return;

                        if (selectInfo.Value.HasValue)
                        {
                            foreach (var item in selectInfo.Items)
                            {
                                item.Checked = selectInfo.Value.Value;
                            }

                            // db query, an expensive one
                            database.CreateOrRewriteCollection(selectInfo.CategoryId, selectInfo.Items);
                        }
                        else
                        {
                            // db query, an expensive one
                            database.UpdateOrInsertList(selectInfo.CategoryId, selectInfo.Items);
                        }

                        if (cancelTokenSource.IsCancellationRequested)
                            return;

                        lock (_synchObject)
                        {
                            _selectionQueue.RemoveAt(0);
                            if (_selectionQueue.Any())
                            {
                                // Leaving through continue still runs the finally below, so this
                                // entry's database is released before the next entry acquires its
                                // own.
                                continue;
                            }

                            cancelTokenSource.Dispose();
                            _cancelSelectItemsTokenSource = null;

                            Interlocked.Decrement(ref _runningJobsCount);
                            finished = true;
                            return;
                        }
                    }
                    finally
                    {
                        _dbProvider.ReleaseDatabase(itemBackend, _releaseDelay);
                    }
                }
            }
            finally
            {
                // Still false after a cancellation or an exception. The remaining queue is then
                // discarded, so pending selections are dropped, and the counter is decremented
                // here instead of in the loop.
                if (!finished)
                {
                    lock (_synchObject)
                    {
                        _selectionQueue.Clear();
                    }

                    Interlocked.Decrement(ref _runningJobsCount);
                }

                _selectingItemsEnd.Set();
            }
        }

        /// <summary>
        /// True when any queue entry, including the head being processed, targets the collection.
        /// </summary>
        private bool IsItemsSelectionQueued(string collectionName)
            => _selectionQueue.LastOrDefault(item => item.CategoryId == collectionName) != null;

        /// <summary>
        /// Stores the common flag on the collection's entry in the collections list. A value of
        /// null means the states are mixed and each item's own state counts. A missing entry is
        /// logged, and nothing is written.
        /// </summary>
        private void SetCollectionChecked(ResultItemBackend itemBackend, string collectionName, bool? value)
        {
            var database = _dbProvider.GetDatabase(itemBackend, false);
            try
            {
                var collectionInfo = database
                    .GetCollection<ResultItemsCollectionInfo>(ResultCategoriesList)
                    .FirstOrDefault(it => it.Name == collectionName);
                if (collectionInfo == null)
                {
                    _logger.Error("Can't set collection checked value: collection {CollectionName} is not found in the list",
                        collectionName);
                    return;
                }

                collectionInfo.Checked = value;
                database.UpdateOrInsert(ResultCategoriesList, collectionInfo);
            }
            finally
            {
                _dbProvider.ReleaseDatabase(itemBackend, _releaseDelay);
            }
        }

        /// <summary>
        /// The last queued entry for the collection wins over the stored flag because it is the
        /// newest pending state. Entries added by SetCategoryItemsCheckedAsync carry a null Value,
        /// so they report mixed.
        /// </summary>
        private bool? GetCollectionChecked(ResultItemBackend itemBackend, string collectionName)
        {
            // try to find checked "state" in the queue
            var lastSelectCommand = _selectionQueue.LastOrDefault(item => item.CategoryId == collectionName);
            if (lastSelectCommand != null)
            {
                return lastSelectCommand.Value;
            }

            // no select calls are queued - just read it from the db
            var collections = _dbProvider.GetDatabase(itemBackend, false)
                .GetCollection<ResultItemsCollectionInfo>(ResultCategoriesList);
            try
            {
                var collectionInfo = collections
                    .FirstOrDefault(it => it.Name == collectionName);
                if (collectionInfo == null)
                {
                    _logger.Error("Can't get collection checked value: collection {CollectionName} is not found in the list",
                        collectionName);
                    return null;
                }

                return collectionInfo.Checked;
            }
            finally
            {
                _dbProvider.ReleaseDatabase(itemBackend, _releaseDelay);
            }
        }

        /// <summary>
        /// Uses the same start-or-append pattern as SetAllCategoryItemsCheckedAsync but never
        /// merges entries. Each entry carries explicit items and a null Value, so the worker
        /// upserts them with their own states. It takes no lock itself; its only caller,
        /// SetItemChecked, already holds _synchObject.
        /// </summary>
        private void SetCategoryItemsCheckedAsync(string categoryId, List<ResultItem> items)
        {
            if (_selectionQueue.Any() == false)
            {
                _cancelSelectItemsTokenSource = new CancellationTokenSource();
                _selectionQueue.Add(new SelectInfo {CategoryId = categoryId, Items = items});
                Task.Run(SelectCategoryItems, _cancelSelectItemsTokenSource.Token);
            }
            else
            {
                _selectionQueue.Add(new SelectInfo {CategoryId = categoryId, Items = items});
            }
        }

        /// <summary>
        /// Fills the map from the collections lists of every backend except None. The emptiness
        /// check is repeated under the lock so concurrent callers build the map only once. Unlike
        /// GetCategoryList, it uses Add, so a name that appears twice makes Add throw.
        /// </summary>
        private void BuildCollectionNamesList()
        {
            lock (_synchObject)
            {
                if (_categoryBackendMap.Any())
                {
                    return;
                }

                foreach (ResultItemBackend item in Enum.GetValues(typeof(ResultItemBackend)))
                {
                    if (item == ResultItemBackend.None)
                    {
                        continue;
                    }

                    var resultCategories = GetCollectionsList(item);
                    _dbProvider.ReleaseDatabase(item, _releaseDelay);

                    foreach (var resultCategory in resultCategories)
                    {
                        _categoryBackendMap.Add(resultCategory.Name, item);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the category's collection with the type its item type names and builds the
        /// summary. DefaultChecked comes from the first item. Registry, Database and Boot count one
        /// per item and set no sizes. An unsupported item type throws, which ends the
        /// QueryCategories loop, where it is logged.
        /// </summary>
        private ResultCategory GetResultCategory(IDatabaseService database, ResultItemBackend itemBackend,
            ResultItemsCollectionInfo categoryItem)
        {
            var itemType = categoryItem.ItemType;

            var resultCategory = new ResultCategory
                {Backend = itemBackend, Checked = categoryItem.Checked, CategoryId = categoryItem.Name, ItemType = itemType};

            switch (itemType)
            {
                case ResultItemType.File:
                {
                    var files = database.GetCollection<FileResultItem>(categoryItem.Name);
                    resultCategory.DefaultChecked = files[0].DefaultChecked;
                    // A file item carries its own ItemsCount. For example, two items with
                    // ItemsCount 3 and 2 and Size 100 and 50, only the first checked, give
                    // ItemsChecked 3, ItemsCount 5, ItemsCheckedSize 100 and ItemsSize 150.
                    resultCategory.ItemsChecked = files.Sum(item => item.Checked ? item.ItemsCount : 0);
                    resultCategory.ItemsCount = files.Sum(item => item.ItemsCount);
                    resultCategory.ItemsCheckedSize = files.Sum(item => item.Checked ? item.Size : 0);
                    resultCategory.ItemsSize = files.Sum(item => item.Size);
                    break;
                }
                case ResultItemType.Registry:
                {
                    var regs = database.GetCollection<RegistryResultItem>(categoryItem.Name);
                    resultCategory.DefaultChecked = regs[0].DefaultChecked;
                    resultCategory.ItemsChecked = regs.Sum(item => item.Checked ? 1 : 0);
                    resultCategory.ItemsCount = regs.Count;
                    break;
                }
                case ResultItemType.Database:
                {
                    var dbs = database.GetCollection<DatabaseResultItem>(categoryItem.Name);
                    resultCategory.DefaultChecked = dbs[0].DefaultChecked;
                    resultCategory.ItemsChecked = dbs.Sum(item => item.Checked ? 1 : 0);
                    resultCategory.ItemsCount = dbs.Count;
                    break;
                }
                case ResultItemType.Boot:
                {
                    var services = database.GetCollection<BootResultItem>(categoryItem.Name);
                    resultCategory.DefaultChecked = services[0].DefaultChecked;
                    resultCategory.ItemsChecked = services.Sum(item => item.Checked ? 1 : 0);
                    resultCategory.ItemsCount = services.Count;
                    break;
                }
                default:
                    throw new Exception($"Not implemented for ResultItemType {itemType}");
            }

            CorrectCommonCheckedState(resultCategory);
            return resultCategory;
        }

        /// <summary>
        /// A stored flag is kept as it is; only a null flag is derived from the counts. For
        /// example, 5 of 5 checked gives true, 0 of 5 gives false, and 2 of 5 stays null. With 0 of
        /// 0 the first test sets true and the second sets false, so an empty category reads false.
        /// </summary>
        private void CorrectCommonCheckedState(ResultCategory resultCategory)
        {
            if (resultCategory.Checked != null)
            {
                return;
            }

            if (resultCategory.ItemsChecked == resultCategory.ItemsCount)
            {
                resultCategory.Checked = true;
            }

            if (resultCategory.ItemsChecked == 0)
            {
                resultCategory.Checked = false;
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Upper bound for each of the two waits in Dispose.
        /// </summary>
        private const int StopThreadTimeoutSeconds = 30;
        /// <summary>
        /// Name of the collection in each backend database that lists the category collections and
        /// their common flags.
        /// </summary>
        private const string ResultCategoriesList = "CollectionsList";

        private readonly IDatabaseProvider _dbProvider;

        /// <summary>
        /// Category ids returned for the Free subset; every other id falls into Paid.
        /// </summary>
        private readonly List<string> _freeCategories = new List<string>
        {
            "SYSTEM_TEMP", "SYSTEM_TEMP_INSTALL", "SYSTEM_REPORTS_LOGS", "USER_DOWNLOADS"
        };

        private readonly ILogger _logger = LoggerFactory.GetLogger<HostResultItemsService>(Component.SystemSpeedupService);

        /// <summary>
        ///     This object needed just to warrant thread safety
        /// </summary>
        private readonly object _synchObject = new object();

        /// <summary>
        /// Replaced under the lock on each QueryItems call and cleared by the worker of the request
        /// that owns it.
        /// </summary>
        private CancellationTokenSource _cancelQueryItemsTokenSource;
        /// <summary>
        /// Created by whichever method starts the selection worker and cleared by that worker when
        /// the queue drains normally.
        /// </summary>
        private CancellationTokenSource _cancelSelectItemsTokenSource;
        /// <summary>
        /// Changed only through Interlocked and read by GetStatus.
        /// </summary>
        private int _runningJobsCount;

        /// <summary>
        /// Filled lazily by BuildCollectionNamesList or GetCategoryList and cleared by
        /// QueryCategories.
        /// </summary>
        private readonly Dictionary<string, ResultItemBackend> _categoryBackendMap
            = new Dictionary<string, ResultItemBackend>(); // mapping from the category id to its backend

        /// <summary>
        /// Both events start signaled so the first operation does not wait. Each is reset while its
        /// own worker runs.
        /// </summary>
        private readonly ManualResetEvent _queryingItemsEnd = new ManualResetEvent(true);
        private readonly ManualResetEvent _selectingItemsEnd = new ManualResetEvent(true);

        /// <summary>
        /// Ordered oldest first, and the head is the entry the worker is processing.
        /// </summary>
        private readonly List<SelectInfo> _selectionQueue = new List<SelectInfo>();

        /// <summary>
        /// Passed to every ReleaseDatabase call in this class.
        /// </summary>
        private readonly TimeSpan _releaseDelay = TimeSpan.FromSeconds(3);

        /// <summary>
        /// A Value of null means the Items are written with their own states, and null Items are
        /// loaded from the database when the entry is processed.
        /// </summary>
        private class SelectInfo
        {
            public string CategoryId { get; set; }
            public bool? Value { get; set; }
            public List<ResultItem> Items { get; set; }
        }
        #endregion
    }
}
