/*
 * Records a license seen at a UTC time stamp, with value equality over both fields, so two entries
 * with the same time and an equal license compare and hash alike.
 */
using System;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectClient;

namespace Dalrotia.Spotlight.Service.Licensing
{
    public sealed class LicenseEntry : IEquatable<LicenseEntry>
    {
        public LicenseEntry(DateTime timeStampUtc, LicenseInformation license)
        {
            TimeStampUtc = timeStampUtc;
            License = license;
        }

        public DateTime TimeStampUtc { get; }

        public LicenseInformation License { get; }

        public bool Equals(LicenseEntry other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // License is compared through object.Equals, so the result follows
            // LicenseInformation's own equality.
            return TimeStampUtc.Equals(other.TimeStampUtc) && Equals(License, other.License);
        }

        public override bool Equals(object obj)
        {
            return obj is LicenseEntry other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (TimeStampUtc, License).GetHashCode();
        }

        public override string ToString()
        {
            // The short date format follows the current culture.
            return $"{License.Type} @ {TimeStampUtc.ToShortDateString()}";
        }
    }
}
