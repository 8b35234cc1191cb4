/*
 * Tracks which individual scan details of each issue type are included in or excluded from fixing,
 * using two containers that a detail moves between. It works with the owning scan result in both
 * directions. Whether an announced detail lands on the excluded side depends on whether its whole
 * finding is excluded. Explicit per-detail changes report back so the finding's exclusion state
 * follows. The type-wide IncludeByType and ExcludeByType calls only move details and do not notify
 * the result.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems
{
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Interface.Issues;

    public class SmartScanDetails : ISmartScanDetails, ISmartScanDetailsInternal
    {
        private readonly DetailContainer _excludedDetails = new DetailContainer();

        private readonly DetailContainer _includedDetails = new DetailContainer();

        private readonly ISmartScanResultInternal _findings;

        internal SmartScanDetails(ISmartScanResultInternal results)
        {
            _findings = results;
        }

        public void AnnounceDetail(IScanIssueDetail detail)
        {
            // Whichever container first holds a detail's id keeps it. An announced detail already
            // present on the other side is not added again, so a repeated announcement cannot undo
            // an earlier explicit choice.
            if (_findings.IsFindingExcluded(detail.IssueType))
            {
                if (_includedDetails.Find(detail) == null)
                    _excludedDetails.Add(detail);
            }
            else
            {
                if (_excludedDetails.Find(detail) == null)
                    _includedDetails.Add(detail);
            }
        }

        public void Clear()
        {
            _includedDetails.Clear();
            _excludedDetails.Clear();
        }

        public void ExcludeByType(IssueType issueType)
        {
            // ByType returns a copy, so removing from the included container while iterating is
            // allowed.
            _includedDetails.ByType(issueType)
                 .ForEach(d =>
                {
                    _excludedDetails.Add(d);
                    _includedDetails.Remove(d);
                });
        }

        public IEnumerable<IScanIssueDetail> ExcludedDetails(IssueType issueType)
        {
            return _excludedDetails.ByType(issueType);
        }

        public void ExcludeDetailExplicitly(IScanIssueDetail detail)
        {
            _includedDetails.Remove(detail);
            _excludedDetails.Add(detail);

            // While any detail of the type is still included, the finding counts as only partially
            // excluded. ExcludeFinding adds the whole finding to the excluded list only once none
            // remain included.
            var anyMarked = _includedDetails.ByType(detail.IssueType).Any();
            _findings.ExcludeFinding(detail.IssueType, anyMarked);
        }

        public ulong ExcludedValue(IssueType issueType)
        {
            // Summed as long because Enumerable.Sum has no ulong overload; the total is then cast
            // back to ulong.
            return (ulong)_excludedDetails.ByType(issueType).Sum(d => (long) d.Size);
        }

        public void IncludeByType(IssueType issueType)
        {
            _excludedDetails.ByType(issueType)
                .ForEach(d =>
                {
                    _includedDetails.Add(d);
                    _excludedDetails.Remove(d);
                });
        }

        public IEnumerable<IScanIssueDetail> IncludedDetails(IssueType issueType)
        {
            return _includedDetails.ByType(issueType);
        }

        public void IncludeDetailExplicitly(IScanIssueDetail detail)
        {
            _excludedDetails.Remove(detail);
            _includedDetails.Add(detail);
            _findings.IncludeFinding(detail.IssueType);
        }

        public bool IsDetailExcluded(IScanIssueDetail detail)
        {
            // A whole-finding exclusion overrides per-detail state, so every detail of an excluded
            // type reports as excluded.
            return _findings.IsFindingExcluded(detail.IssueType) ? true : _excludedDetails.Find(detail) != null;
        }

        /// <summary>
        /// Keeps one list of details per IssueType and treats details with the same Id within a
        /// type as one item. Add ignores duplicates, Find and Remove match on Id, and ByType
        /// returns a copy, or an empty list for an unknown type.
        /// </summary>
        private class DetailContainer
        {
            private readonly Dictionary<IssueType, List<IScanIssueDetail>> _details = new Dictionary<IssueType, List<IScanIssueDetail>>();

            public void Add(IScanIssueDetail detail)
            {
                if (!_details.TryGetValue(detail.IssueType, out var _)) _details[detail.IssueType] = new List<IScanIssueDetail>();
                if (!_details[detail.IssueType].Any(d => d.Id == detail.Id))
                    _details[detail.IssueType].Add(detail);
            }

            public List<IScanIssueDetail> ByType(IssueType issueType)
            {
                return _details.TryGetValue(issueType, out var detail) ? detail.ToList() : new List<IScanIssueDetail>();
            }

            public void Clear()
            {
                _details.Clear();
            }

            public IScanIssueDetail Find(IScanIssueDetail detail)
            {
                if (!_details.TryGetValue(detail.IssueType, out var issueDetails)) return null;
                return issueDetails.FirstOrDefault(d => d.Id == detail.Id);
            }

            public void Remove(IScanIssueDetail detail)
            {
                var oldDetail = Find(detail);
                if (oldDetail == null) return;
                _details[detail.IssueType].Remove(oldDetail);
            }
        }
    }
}
