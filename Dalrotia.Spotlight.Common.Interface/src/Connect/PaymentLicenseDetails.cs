/*
 * Immutable value object for payment license details, with equality and hashing over all four
 * fields.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Connect
{
    public sealed class PaymentLicenseDetails : IEquatable<PaymentLicenseDetails>
    {
        public PaymentLicenseDetails(string app, int runtime, int devicesLimit, string licenseId)
        {
            App = app;
            Runtime = runtime;
            DevicesLimit = devicesLimit;
            LicenseId = licenseId;
        }

        public string App { get; }

        public int Runtime { get; }

        public int DevicesLimit { get; }

        public string LicenseId { get; }

        public bool Equals(PaymentLicenseDetails other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return App == other.App && Runtime == other.Runtime && DevicesLimit == other.DevicesLimit &&
                   LicenseId == other.LicenseId;
        }

        /// <summary>
        /// A null obj, or one that is not PaymentLicenseDetails, becomes null through as and
        /// compares false.
        /// </summary>
        public override bool Equals(object obj) => ReferenceEquals(this, obj) || Equals(obj as PaymentLicenseDetails);

        /// <summary>
        /// Hashes the same four fields as Equals through a ValueTuple, so equal instances hash
        /// equally, and null strings are allowed.
        /// </summary>
        public override int GetHashCode() => (App, Runtime, DevicesLimit, LicenseId).GetHashCode();
    }
}
