/*
 * Stores scan result items in per-category database collections and drops items that match the
 * session's file or registry exclusion lists. AddItem checks exclusions first. It then either
 * upserts into a collection it already created, or creates a new collection and records its name
 * and item type in an in-memory list. SaveCollectionsList writes that list to the CollectionsList
 * table, and DeleteResultCollections later reads the table back to remove every listed collection,
 * so the save must follow the adds for those collections to be found. Exclusion lists are fetched
 * from the exclusion service when first needed and then cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Service.Database;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup
{
    public sealed class DatabaseHelper : IDisposable
    {
        public const string CollectionsListTableName = "CollectionsList";

        /// <summary>
        /// Names of the collections created through AddItem by this instance; guarded by
        /// _synchObject together with the database writes that create them.
        /// </summary>
        private readonly List<ResultItemsCollectionInfo> _collectionsList = new List<ResultItemsCollectionInfo>();
        private readonly ResultItemBackend _itemBackend;
        private readonly IExclusionListService _exclusionListService;
        private readonly IDatabaseService _databaseService;
        /// <summary>
        /// Set only by the constructor that takes a ResultItemBackend; when true, Dispose leaves
        /// the database service undisposed.
        /// </summary>
        private readonly bool _testMode;
        private readonly object _synchObject = new object();
        private readonly int _sessionId;

        /// <summary>
        /// Stays null until GetExclusions loads it; a null field is what makes IsExcluded trigger
        /// the fetch.
        /// </summary>
        private List<string> _fileExclusions;
        /// <summary>
        /// Wildcard file entries converted by ToRegex; filled in the same GetExclusions call that
        /// fills _fileExclusions.
        /// </summary>
        private List<Regex> _regexExclusions;
        private List<string> _registryExclusions;

        public DatabaseHelper(
            IDatabaseService databaseService,
            IExclusionListService exclusionListService,
            int sessionId)
        {
            _databaseService = databaseService;
            _exclusionListService = exclusionListService;
            _sessionId = sessionId;
        }

		public DatabaseHelper(
	        ResultItemBackend itemBackend,
	        IDatabaseService databaseService,
	        IExclusionListService exclusionListService,
	        int sessionId)
        {
			_testMode = true;
	        _databaseService = databaseService;
	        _exclusionListService = exclusionListService;
	        _sessionId = sessionId;
            _itemBackend = itemBackend;
        }

        /// <summary>
        /// Returns at once when no database service was supplied. Otherwise it deletes each
        /// collection named in the saved list, then the list table itself, then calls Shrink on the
        /// database.
        /// </summary>
        public void DeleteResultCollections()
        {
            if (_databaseService == null)
            {
                return;
            }

            foreach (var collectionInfo in _databaseService.GetCollection<ResultItemsCollectionInfo>(CollectionsListTableName))
            {
                _databaseService.DeleteCollection(collectionInfo.Name);
            }

            _databaseService.DeleteCollection(CollectionsListTableName);
            _databaseService.Shrink();
        }

        /// <summary>
        /// Returns false without touching the database when the item is excluded, and true once it
        /// is stored. Result types other than file, registry, database and boot make GetItemType
        /// throw.
        /// </summary>
        public bool AddItem(ResultItem item)
        {
            if (IsExcluded(item))
            {
                return false;
            }

            lock (_synchObject)
            {
                // An existing collection is reused when its recorded name equals the item's
                // CategoryId. The first item of a category creates and registers the collection,
                // so later items of that category are upserted.
                if (_collectionsList.Any(it => it.Name.Equals(item.CategoryId)))
                {
                    _databaseService.UpdateOrInsert(item.CategoryId, item);
                }
                else
                {
                    _databaseService.CreateOrRewriteCollection(item.CategoryId, new List<ResultItem> { item });
                    _collectionsList.Add(new ResultItemsCollectionInfo
                    {
                        Name = item.CategoryId,
                        ItemType = GetItemType(item)
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Takes the same lock as AddItem, so the save cannot interleave with a collection being
        /// created and registered.
        /// </summary>
        public void SaveCollectionsList()
        {
            lock (_synchObject)
            {
                _databaseService.CreateOrRewriteCollection(CollectionsListTableName, _collectionsList);
            }
        }

        /// <summary>
        /// Drops the cached file and registry lists; the database service is disposed only outside
        /// test mode.
        /// </summary>
        public void Dispose()
        {
            _fileExclusions = null;
            _registryExclusions = null;

            if (_databaseService != null
                && _testMode == false)
            {
                _databaseService.Dispose();
            }
        }

        /// <summary>
        /// Maps the concrete result class to its ResultItemType; any other class throws.
        /// </summary>
        private ResultItemType GetItemType(ResultItem item)
        {
            if (item is FileResultItem) return ResultItemType.File;
            if (item is RegistryResultItem) return ResultItemType.Registry;
            if (item is DatabaseResultItem) return ResultItemType.Database;
            if (item is BootResultItem) return ResultItemType.BootOptimizer;

            throw new Exception("No ItemsType mapping defined for result item " + item.GetType().Name);
        }

        private bool IsExcluded(ResultItem item)
        {
            var itemType = GetItemType(item);

            List<string> listToCheckAgainst;
            // File and database items share the file exclusion list; boot items are never
            // excluded.
            switch (itemType)
            {
                case ResultItemType.File:
                case ResultItemType.Database:
                    // The ?? call must run before _regexExclusions is read on the next line,
                    // because GetExclusions fills both fields as a side effect; on the first call
                    // the regex field is still null until then.
                    listToCheckAgainst = _fileExclusions ?? GetExclusions(ExclusionType.File);
                    var staticRegexExclusion = _regexExclusions;
                    return MatchItem(listToCheckAgainst, staticRegexExclusion, item);
                case ResultItemType.Registry:
                    listToCheckAgainst = _registryExclusions ?? GetExclusions(ExclusionType.Registry);
                    // Registry items are checked against static entries only, so no regex list is
                    // passed.
                    return MatchItem(listToCheckAgainst, null, item);
                case ResultItemType.BootOptimizer:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException($"Not supported result item type: {itemType}");
            }
        }

        /// <summary>
        /// File items match on FullFileName and database items on Database, either by exact list
        /// membership with default string equality or by any wildcard regex. Registry items match
        /// only on exact Key, and any other item yields false.
        /// </summary>
        private bool MatchItem(List<string> staticExclusions, List<Regex> regexExclusions, ResultItem item)
        {
            var fileResultItem = item as FileResultItem;

            if (fileResultItem != null)
            {
                return staticExclusions.Contains(fileResultItem.FullFileName) ||
                       regexExclusions.Any(regex => regex.IsMatch(fileResultItem.FullFileName));
            }

            var dbResultItem = item as DatabaseResultItem;

            if (dbResultItem != null)
            {
                return staticExclusions.Contains(dbResultItem.Database) ||
                       regexExclusions.Any(regex => regex.IsMatch(dbResultItem.Database));
            }

            var registryItem = item as RegistryResultItem;
                
            return registryItem != null ? staticExclusions.Contains(registryItem.Key) : false;
        }

        private List<string> GetExclusions(ExclusionType exclusionType)
        {
            var exclusionList = _exclusionListService.GetList(new GetExclusionListRequest { ExclusionType = exclusionType, SessionId = _sessionId });

            switch (exclusionType)
            {
                case ExclusionType.File:
                    // A missing response or list counts as no exclusions. Entries containing * or
                    // ? become regexes, and the rest are kept for exact comparison.
                    var exclusions = exclusionList?.Exclusions ?? new List<string>();
                    _regexExclusions = exclusions.Where(IsNotStatic).Select(ToRegex).ToList();
                    _fileExclusions = exclusions.Where(IsStatic).ToList();
                    return _fileExclusions;
                case ExclusionType.Registry:
                    return _registryExclusions = exclusionList?.Exclusions ?? new List<string>();
                case ExclusionType.Process:
				case ExclusionType.Service:
					throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException($"Not supported exclusion type: {exclusionType}");
            }
        }

        private Regex ToRegex(string expression)
        {
            // After escaping, * becomes the lazy .+? (one or more characters) and ? becomes . (one
            // character). For example, *.log becomes .+?\.log, which is unanchored and ignores
            // case, so it matches any name that has at least one character followed by .log.
            var converted = Regex.Escape(expression).Replace(@"\*", ".+?").Replace(@"\?", ".");

            // A trailing * is relaxed to .* so it can also match nothing: C:\Temp\* becomes
            // C:\\Temp\\.* and so matches C:\Temp\ itself.
            if (converted.EndsWith(".+?"))
            {
                converted = converted.Remove(converted.Length - 3, 3);
                converted += ".*";
            }

            return string.IsNullOrWhiteSpace(converted)
                ? null
                : new Regex(converted, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// An expression with neither * nor ? is static and is compared by exact equality.
        /// </summary>
        private bool IsStatic(string expression)
        {
            return !expression.Contains("*") && !expression.Contains("?");
        }

        private bool IsNotStatic(string expression)
        {
            return !IsStatic(expression);
        }
    }
}
