/*
 * Supplies the equality rule exported as the licence comparer that ClientLicenseService receives,
 * where the licence feed uses it to drop a licence equal to the one before it. Equals compares a
 * fixed set of eleven licence fields, and GetHashCode mixes those same fields, so licences equal
 * under Equals hash alike.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Acp.Resources.ConnectClient;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services.Licensing
{
    /// <summary>
    /// Decides when MainLicenseFeed treats a licence as changed.
    /// </summary>
    [ExportEx(typeof(IEqualityComparer<LicenseInformation>))]
    internal sealed class LicenseInformationEqualityComparer : IEqualityComparer<LicenseInformation>
    {
        public bool Equals(LicenseInformation x, LicenseInformation y)
        {
            // The same reference, including both null, counts as equal without reading any field.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            // Here exactly one side is null, so they differ, and past this point both are
            // non-null.
            if (x is null || y is null)
            {
                return false;
            }

            // App is compared by Id only, and a missing App matches another missing App.
            return x.LicenseId == y.LicenseId &&
                   x.Key == y.Key &&
                   x.IsValid == y.IsValid &&
                   x.App?.Id == y.App?.Id &&
                   x.Expired == y.Expired &&
                   x.Subscription == y.Subscription &&
                   x.ExpirationDate == y.ExpirationDate &&
                   x.Runtime == y.Runtime &&
                   x.RuntimeUnit == y.RuntimeUnit &&
                   x.Type == y.Type &&
                   x.DevicesLimit == y.DevicesLimit;
        }

        public int GetHashCode(LicenseInformation obj)
        {
            // Overflow wraps instead of throwing. Each step multiplies by the prime 397 before
            // mixing in the next field.
            unchecked
            {
                // A null LicenseId starts the hash at zero.
                int hashCode = (obj.LicenseId?.GetHashCode() ?? 0);
                // Worked example: with a LicenseId hash of 1 and a Key hash of 2, this step gives
                // (1 * 397) ^ 2 = 399.
                hashCode = (hashCode * 397) ^ obj.Key.GetHashCode();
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
