/*
 * Decides, from the current ResolverMode, which startup entries may be fixed and which scanned
 * entries are shown. Init and Update both just replace the stored mode. Every check reads that
 * mode on each call, so results follow the most recent call. Pro lifts every limit, while the
 * other modes restrict by entry kind or by the entry's state.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup
{
    [ExportEx(typeof(IStartupLimiter))]
    public class StartupLimiter : IStartupLimiter
    {
        /// <summary>
        /// Both allow-lists are empty, so Contains is always false and, outside the early-return
        /// modes, every kind exceeds the limit.
        /// </summary>
        private readonly BootStoreItemKind[] _partialAllowedKinds = { };
        private readonly StartupEntryStartKind[] _legacyPartialAllowedKinds = { };

        private ResolverMode _mode;

        public void Init(ResolverMode mode)
        {
            _mode = mode;
        }

        public void Update(ResolverMode mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// Pro never exceeds; ProNone and FreeNone always do; any other mode, such as Free, exceeds
        /// unless the kind is in _partialAllowedKinds.
        /// </summary>
        public bool ExceedsLimit(BootStoreItemKind kind)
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

            return !_partialAllowedKinds.Contains(kind);
        }

        public bool ExceedsLimit(StartupEntriesIssueDetail item)
        {
            // Any mode other than Pro exceeds unless the entry's kind is in
            // _legacyPartialAllowedKinds.
            return _mode != ResolverMode.Pro && !_legacyPartialAllowedKinds.Contains(item.Kind);
        }

        /// <summary>
        /// Pro, Free and FreeNone show every entry. Other modes hide entries in the SkippedPartialFixLimitReached state.
        /// </summary>
        public bool ShowScanned(State state)
        {
            if (_mode == ResolverMode.Pro ||
                _mode == ResolverMode.Free ||
                _mode == ResolverMode.FreeNone)
            {
                return true;
            }

            return state != State.SkippedPartialFixLimitReached;
        }

        public bool CanResolve(State state)
        {
            // Resolved entries can never be resolved again. Entries skipped at the limit can be resolved only in
            // Pro.
            return state != State.Resolved && (_mode == ResolverMode.Pro || state != State.SkippedPartialFixLimitReached);
        }
    }
}
