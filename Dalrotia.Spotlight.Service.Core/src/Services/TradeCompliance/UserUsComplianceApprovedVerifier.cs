/*
 * Derives a status from the user profile's US compliance approval. A profile update with a
 * non-blank mail address yields Embargo when UsComplianceApproved is "false" in any casing, and
 * Compliant otherwise. A missing profile or a blank address yields Ok. For example, "FALSE" gives
 * Embargo, while "true" or null gives Compliant. The property starts at Ok before any profile
 * arrives.
 */
using DryIocAttributes;

using TradeComplianceStatus = Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.TradeComplianceStatus;

using Dalrotia.Functional;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using System;
using System.Reactive.Linq;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(ITradeComplianceVerifier))]
    internal sealed class UserUsComplianceApprovedVerifier : TradeComplianceVerifierBase
    {
        public UserUsComplianceApprovedVerifier(IProfileProvider profileProvider, ITradeComplianceTracker tracker, ITradeComplianceReportStorage reportStorage)
            : base(tracker, reportStorage, 
                   profileProvider.Profile
                                  .Select(profile => profile.Where(IsValidMailAddress)
                                                            .MatchOrDefault(p => "false".Equals(p.UsComplianceApproved, StringComparison.OrdinalIgnoreCase) ? TradeComplianceStatus.Embargo
                                                                                                                                                            : TradeComplianceStatus.Compliant,
                                                                                TradeComplianceStatus.Ok))
                                  .ToProperty(TradeComplianceStatus.Ok))
        { }

        /// <summary>
        /// A profile counts only when its mail address holds at least one non-whitespace character.
        /// </summary>
        private static bool IsValidMailAddress(Acp.Resources.ConnectClient.ProfileInfoData profile)
        {
            return !string.IsNullOrWhiteSpace(profile.MailAddress);
        }
    }
}
