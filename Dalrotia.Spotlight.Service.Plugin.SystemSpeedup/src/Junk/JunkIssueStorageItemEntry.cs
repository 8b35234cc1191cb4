/*
 * One junk entry with an id, a location, a size and the resolve status that ToDetailsList filters
 * on.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk
{
	public class JunkIssueStorageItemEntry
	{
		public string Id
		{
			get;
			set;
		}

		public string Location
		{
			get;
			set;
		}

		public ulong Size
		{
			get;
			set;
		}

		public ResolveStatus ResolveStatus
		{
			get;
			set;
		}
	}
}
