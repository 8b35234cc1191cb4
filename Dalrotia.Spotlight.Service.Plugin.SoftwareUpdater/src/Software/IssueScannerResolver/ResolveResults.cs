/*
 * Immutable result of one resolve: both id sequences pass through Guard.NotNull and are copied
 * into arrays, so later changes to the caller's sequences do not show.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    internal sealed class ResolveResults
    {
        public ResolveResults(IEnumerable<string> successfulIds, IEnumerable<string> failedIds, bool isRestartRequired)
        {
            SuccessfulIds = Guard.NotNull(successfulIds, nameof(successfulIds)).ToArray();
            FailedIds = Guard.NotNull(failedIds, nameof(failedIds)).ToArray();
            IsRestartRequired = isRestartRequired;
            // Success needs only one successful id, whatever fails; for example, 1 success and 5
            // failures still count as succeeded.
            IsSucceeded = SuccessfulIds.Count > 0;
        }

        public bool IsSucceeded { get; }

        public IReadOnlyCollection<string> SuccessfulIds { get; }

        public IReadOnlyCollection<string> FailedIds { get; }

        public bool IsRestartRequired { get; }

    }
}
