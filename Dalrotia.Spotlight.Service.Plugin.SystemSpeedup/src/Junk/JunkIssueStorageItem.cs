/*
 * Groups junk entries under one category: its display name, its detection State and the list of
 * entries found.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk
{
	public class JunkIssueStorageItem
	{
		public string CategoryName
		{
			get;
			set;
		}

		public State State
		{
			get;
			set;
		}

		public List<JunkIssueStorageItemEntry> Entries
		{
			get;
			set;
		}
	}
}
