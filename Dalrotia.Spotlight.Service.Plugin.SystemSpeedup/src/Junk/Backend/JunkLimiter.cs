/*
 * Limits how much junk a non-Pro run may resolve. Init sets a budget of 10% of the total size,
 * capped at PartialMaxSizeLimit, and resets the running total. ExceedsLimit then adds each
 * accepted item's size until the budget is used up. Init must run before ExceedsLimit; Update
 * changes only the mode and keeps the running total.
 */
using System;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend
{
	[ExportEx(typeof(IJunkLimiter))]
	public class JunkLimiter : IJunkLimiter
	{
		private const double PartialMaxSizePercentage = 0.1;
		private const ulong PartialMaxSizeLimit = 1181116006UL;
		private ulong _totalResolvedSize;
		private ulong _maxResolvedSize;
		private ResolverMode _mode;

		public void Init(ResolverMode mode, ulong totalSize)
		{
			_mode = mode;
			_totalResolvedSize = 0;
			// For example, totalSize 500,000,000 gives 50,000,000, while 20,000,000,000 gives
			// 2,000,000,000, which is lowered to the 1,181,116,006 cap.
			_maxResolvedSize = (ulong)Math.Round(totalSize * PartialMaxSizePercentage);
			if (_maxResolvedSize > PartialMaxSizeLimit)
			{
				_maxResolvedSize = PartialMaxSizeLimit;
			}
		}

		public void Update(ResolverMode mode)
		{
			_mode = mode;
		}

		public bool ExceedsLimit(long size)
		{
			if (_mode == ResolverMode.Pro)
			{
				return false;
			}

			if (_mode == ResolverMode.ProNone)
			{
				return true;
			}

			if (_mode == ResolverMode.FreeNone)
			{
				return true;
			}

			// The check runs before adding, so the item that crosses the budget is still accepted.
			// With budget 100, sizes 80 and then 50 are both allowed and the next item is refused.
			// A budget of 0 refuses every item.
			if (_totalResolvedSize >= _maxResolvedSize)
			{
				return true;
			}

			_totalResolvedSize += (ulong)size;
			return false;
		}

		public bool ShowScanned(ResolveStatus status)
		{
			return _mode == ResolverMode.Pro || _mode == ResolverMode.Free || _mode == ResolverMode.FreeNone || status != ResolveStatus.SkippedPartialFixLimitReached;
		}

		public bool CanResolve(ResolveStatus status) {
			// True only for items not yet succeeded; outside Pro mode, items skipped for the
			// partial limit are excluded too.
			return status != ResolveStatus.Succeeded && (_mode == ResolverMode.Pro || status != ResolveStatus.SkippedPartialFixLimitReached);
		}
	}
}
