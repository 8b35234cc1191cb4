/*
 * Collects junk entries into groups keyed by an id that _idGenerator computes from the category
 * name, and summarizes those groups for display. Add creates a group on first sight of an id,
 * recording the category name and State.Detected, and appends the entry to it. ToDetailsList later
 * turns each group into one detail record that counts only the entries the caller's predicate
 * accepts.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk
{
	public class JunkIssueStorage : Dictionary<string, JunkIssueStorageItem>
	{
		private readonly UniqueIdGenerator _idGenerator = new UniqueIdGenerator("JunkCat");

		public IEnumerable<JunkFilesIssueDetail> ToDetailsList(System.Func<ResolveStatus, bool> showItem)
		{
			var list = new List<JunkFilesIssueDetail>();
			foreach (var item in this)
			{
				var id = item.Key;
				var junkIssueStorageItem = item.Value;

				// The predicate sees only each entry's ResolveStatus. For example, a group with
				// sizes 10 and 20 where only the 20 passes yields count 1 and total 20.
				var filteredEntries = junkIssueStorageItem.Entries.Where(e => showItem(e.ResolveStatus)).ToArray();
				// Groups whose entries are all filtered out produce no detail record.
				if (filteredEntries.Any())
				{
					list.Add(new JunkFilesIssueDetail(id, junkIssueStorageItem.State,
						junkIssueStorageItem.CategoryName, (ulong) filteredEntries.Length, (ulong) filteredEntries.Sum(entry => (long) entry.Size)));
				}
			}

			return list;
		}

		public void Add(string category, JunkIssueStorageItemEntry item)
		{
			var id = _idGenerator.Hash(category);

			if (!ContainsKey(id))
			{
				Add(id,
					new JunkIssueStorageItem
					{
						CategoryName = category,
						State = State.Detected,
						Entries =
							new List<JunkIssueStorageItemEntry>(100)
					});
			}

			this[id].Entries.Add(item);
		}
	}
}
