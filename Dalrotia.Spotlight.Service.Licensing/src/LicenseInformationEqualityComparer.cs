/*
 * Compares licenses field by field over eleven properties, including the app ID, and ignores the
 * rest, such as CreationDate, ModifyDate and RenewalLink. The hash mixes fields with a
 * multiply-by-397-then-XOR step.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Resources.ConnectClient;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [ExportEx(typeof(IEqualityComparer<LicenseInformation>))]
    internal class LicenseInformationEqualityComparer : IEqualityComparer<LicenseInformation>
    {
        public bool Equals(LicenseInformation x, LicenseInformation y)
        {
            // The same reference, including both being null, counts as equal before any field is
            // read.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            // string.Equals here is ordinal and treats two nulls as equal.
            return string.Equals(x.LicenseId, y.LicenseId) &&
                   string.Equals(x.Key, y.Key) &&
                   string.Equals(x.App?.Id, y.App?.Id) &&
                   x.IsValid == y.IsValid &&
                   x.Expired == y.Expired &&
                   x.Subscription == y.Subscription &&
                   x.ExpirationDate == y.ExpirationDate &&
                   x.Runtime == y.Runtime &&
                   x.RuntimeUnit == y.RuntimeUnit &&
                   x.Type == y.Type &&
                   x.DevicesLimit == y.DevicesLimit;
        }

        /// <summary>
        /// Any field added to Equals should also be mixed in here, so that equal licenses keep
        /// equal hashes.
        /// </summary>
        public int GetHashCode(LicenseInformation obj)
        {
            // unchecked lets the repeated multiplication wrap on overflow instead of throwing in a
            // checked build.
            unchecked
            {
                // A null LicenseId seeds the hash with 0.
                var hashCode = obj.LicenseId?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (obj.Key?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ obj.IsValid.GetHashCode();
                hashCode = (hashCode * 397) ^ obj.App?.Id?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ obj.Expired.GetHashCode();
                hashCode = (hashCode * 397) ^ obj.Subscription.GetHashCode();
                hashCode = (hashCode * 397) ^ obj.ExpirationDate?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ obj.Runtime.GetHashCode();
                hashCode = (hashCode * 397) ^ obj.RuntimeUnit?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ obj.Type.GetHashCode();
                hashCode = (hashCode * 397) ^ obj.DevicesLimit.GetHashCode();
                return hashCode;
            }
        }
    }
}
