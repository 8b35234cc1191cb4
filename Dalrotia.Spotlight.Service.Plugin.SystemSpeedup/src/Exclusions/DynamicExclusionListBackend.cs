/*
 * Keeps exclusions that expire after one day, in an Exclusions collection of a database chosen by
 * exclusion type. Load returns only entries younger than that lifetime and starts a background
 * task that purges older ones and then releases the database. Save stamps each item with the
 * current UTC time and upserts it. Entries cannot be deleted on request; expiry is the only way
 * they go away.
 */
using DryIocAttributes;
using System;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Service.Database;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Exclusions
{
	[ExportEx("DynamicExclusions", typeof(IExclusionListBackend))]
	public class DynamicExclusionListBackend : IExclusionListBackend
	{
		private readonly IDatabaseProvider _dbProvider;
		/// <summary>
		/// One day. Load filters out entries older than this, and its cleanup task purges them.
		/// </summary>
		private readonly TimeSpan _exclusionTime = new TimeSpan(1, 0, 0, 0);
		private readonly object _cleanUpSynch = new object();
		private readonly ExclusionType[] _supportedExclusionTypes = { ExclusionType.File, ExclusionType.Registry, ExclusionType.Cookie };
		private const string CollectionName = "Exclusions";

		public DynamicExclusionListBackend(IDatabaseProvider dbProvider)
		{
			_dbProvider = dbProvider;
		}

		public ExclusionListResponse Load(ExclusionType exclusionType, int sessionId)
		{
			// Boot has a database mapping below but is not in the supported list, so Load gives an
			// empty response for it.
			if (!_supportedExclusionTypes.Contains(exclusionType))
			{
				return new ExclusionListResponse();
			}

			var databaseType = GetResultItemBackend(exclusionType);
			var database = _dbProvider.GetDatabase(databaseType);

			var allExclusions = database.GetCollection<Exclusion>(CollectionName);
			
			// The lock keeps cleanups from different Load calls from overlapping. Load itself does
			// not release the database; this task releases it after deleting.
			Task.Run(() =>
			{
				lock (_cleanUpSynch)
				{
					database.Delete<Exclusion>(CollectionName, item => DateTime.UtcNow - item.ExcludedAt > _exclusionTime);
					_dbProvider.ReleaseDatabase(databaseType);
				}
			});

			// The filter here uses strict less-than while cleanup deletes strictly greater, so an
			// entry exactly one day old is hidden but not yet purged.
			return new ExclusionListResponse
			{
				Response = EResponse.Ok,
				Exclusions = allExclusions.Where(e => DateTime.UtcNow - e.ExcludedAt < _exclusionTime).Select(e => e.Location).ToList(),
				Result = true
			};
		}

		public bool Save(ExclusionType exclusionType, IEnumerable<string> list)
		{
			// Every item gets the current UTC time as ExcludedAt, which starts its one-day
			// lifetime.
			var exclusions = list.Select(i => new Exclusion {ExcludedAt = DateTime.UtcNow, Location = i});

			// Unlike Load, Save does not check the supported list, so Boot is written to the
			// Startup database and unmapped types throw here.
			var databaseType = GetResultItemBackend(exclusionType);
			var database = _dbProvider.GetDatabase(databaseType);
			try
			{
				return database.UpdateOrInsertList(CollectionName, exclusions);
			}
			finally
			{
				// Released in finally, so the database is released even when the upsert throws.
				_dbProvider.ReleaseDatabase(databaseType);
			}
		}

		public bool DeleteRange(ExclusionType exclusionType, IEnumerable<string> list)
		{
			throw new NotSupportedException($"Dynamic exclusions cannot be deleted, they are automatically removed after {_exclusionTime}");
		}

		private DatabaseType GetResultItemBackend(ExclusionType exclusionType)
		{
			switch (exclusionType)
			{
				case ExclusionType.File:
					return DatabaseType.Junk;
				case ExclusionType.Registry:
					return DatabaseType.Registry;
				case ExclusionType.Cookie:
					return DatabaseType.Privacy;
				case ExclusionType.Boot:
					return DatabaseType.Startup;
				default:
					throw new ArgumentOutOfRangeException(nameof(exclusionType), exclusionType, null);
			}
		}
	}

    /// <summary>
    /// Record stored in the Exclusions collection; ExcludedAt is compared against the one-day
    /// lifetime by both filtering and cleanup.
    /// </summary>
    public class Exclusion
	{
		public int Id { get; set; }

		public string Location { get; set; }

		public DateTime ExcludedAt { get; set; }
	}
}
