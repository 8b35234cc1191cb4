/*
 * Groups scanned registry entries by category under a generated category id and turns the groups
 * into issue details. Add creates a category record in state Detected the first time a category is
 * used, then appends the entry to it. ToDetailsList reports every category with a count of only
 * the entries that a filter supplied by the caller accepts. Entries convert to and from JSON,
 * which lets the worker resolver write them to a file as text lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry
{
    public class RegistryIssueStorage : Dictionary<string, RegistryIssueStorageItem>
    {
        private readonly UniqueIdGenerator _idGenerator = new UniqueIdGenerator("RegCat");

        public IEnumerable<RegistryEntriesIssueDetail> ToDetailsList(Func<ResolveStatus, bool> showItem)
        {
            var category = new List<RegistryEntriesIssueDetail>();
            foreach (var idx in Keys)
            {
                // The count applies the showItem filter: a category with ten entries, three of
                // them rejected, is reported as 7, and a category whose entries are all rejected
                // is still listed with 0.
                category.Add(new RegistryEntriesIssueDetail(idx, this[idx].State, this[idx].CategoryName, (ulong)this[idx].Entries.Count(e => showItem(e.Resolved))));
            }

            return category;
        }

        public void Add(string category, RegistryIssueStorageItemEntry item)
        {
            // The dictionary key is the generated id, and the readable name is kept in
            // CategoryName.
            var categoryId = _idGenerator.Hash(category);
            if (!ContainsKey(categoryId))
            {
                // The capacity of 100 only presizes the list; a category can hold any number of
                // entries.
                Add(categoryId, new RegistryIssueStorageItem { CategoryName = category, State = State.Detected, Entries = new List<RegistryIssueStorageItemEntry>(100) });
            }

            this[categoryId].Entries.Add(item);
        }
    }

    public class RegistryIssueStorageItem
    {
        public string CategoryName { get; set; }

        public State State { get; set; }

        public List<RegistryIssueStorageItemEntry> Entries { get; set; }
    }

    public class RegistryIssueStorageItemEntry
    {
        public string Id { get; set; }

        public string Key { get; set; }

        public string Item { get; set; }

        public ResolveStatus Resolved { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Blank or whitespace-only input throws ArgumentException; any other text is passed
        /// unchanged to the JSON deserializer.
        /// </summary>
        public static RegistryIssueStorageItemEntry Parse(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentException("input is empty");
            }

            return JsonConvert.DeserializeObject<RegistryIssueStorageItemEntry>(input);
        }
    }
}
