/*
 * Holds the boot-optimizer exclusion list for one session and tests boot store items against it.
 * Load clears any previous list, fetches the session's exclusion strings from the exclusion list
 * service and wraps each in a BootExclusionEntry. Match then compares an item's kind and
 * lowercased title with every entry, and Unload clears and drops the list. Load must run before
 * Match, because Match reads the list without a null check, while Count reports 0 when nothing is
 * loaded.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer
{
    [Export]
    public class BootOptimizerExclusions
    {
        private readonly IExclusionListService _exclusionList;
        /// <summary>
        /// Null until Load runs and again after Unload; reads and changes of its contents go
        /// through _syncObject.
        /// </summary>
        private List<BootExclusionEntry> _exclusions;
        private readonly object _syncObject = new object();

        public BootOptimizerExclusions(IExclusionListService exclusionList)
        {
            _exclusionList = exclusionList;
        }

        public int Count
        {
            get
            {
                if (_exclusions == null)
                {
                    return 0;
                }
                lock (_syncObject)
                {
                    return _exclusions.Count;
                }
            }
        }

        public void Load(int sessionId)
        {
            Unload();
            var response = _exclusionList.GetList(new GetExclusionListRequest
            {
                ExclusionType = ExclusionType.BootOptimizer,
                SessionId = sessionId
            });

            // A null response or a null list loads an empty exclusion list instead of failing.
            var list = response?.Exclusions ?? new List<string>();
            _exclusions = new List<BootExclusionEntry>();
            lock (_syncObject)
            {
                foreach (var entry in list)
                {
                    _exclusions.Add(new BootExclusionEntry(entry));
                }
            }
        }

        public void Unload()
        {
            if (_exclusions != null)
            {
                lock (_syncObject)
                {
                    _exclusions.Clear();
                }
            }
            _exclusions = null;
        }

        public bool Match(BootStoreItem item)
        {
            lock (_syncObject)
            {
                if (_exclusions.Any())
                {
                    foreach (var exclusion in _exclusions)
                    {
                        // Each entry's group id is mapped to a boot store item kind, and only
                        // entries of the item's own kind are compared by title.
                        var kind = GroupIdToKind(exclusion.GroupId);
                        if (item.Kind == kind)
                        {
                            if (MatchValue(item.Title, exclusion.Title))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private bool MatchValue(string itemTitle, string exclusionTitle)
        {
            if (itemTitle == null) itemTitle = string.Empty;
            // Only the item title is lowercased, and the exclusion title is compared as stored, so
            // "MyApp" matches an exclusion stored as "myapp" but not one stored as "MyApp"; a null
            // item title matches only an empty exclusion title.
            return itemTitle.ToLowerInvariant().Equals(exclusionTitle);
        }

        private BootStoreItemKind GroupIdToKind(int groupId)
        {
            // Groups 4 and 9 both map to the current-user file-system kind, and group 3 as well as
            // any unlisted id map to LogonRegistryServices.
            switch (groupId)
            {
                case 1: return BootStoreItemKind.StartupAutorunAllUsersOs;
                case 2: return BootStoreItemKind.StartupAutorunAllUsersFs;
                case 3: return BootStoreItemKind.LogonRegistryServices;
                case 8: return BootStoreItemKind.StartupAutorunCurrentUserOs;
                case 4:
                case 9: return BootStoreItemKind.StartupAutorunCurrentUserFs;
                case 5: return BootStoreItemKind.TasksPrivilege;
                default: return BootStoreItemKind.LogonRegistryServices;
            }
        }
    }
}
