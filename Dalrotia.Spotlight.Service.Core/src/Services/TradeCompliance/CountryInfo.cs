using System;
using System.Globalization;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    /// <summary>
    ///     Represents a predefined immutable implementation of <see cref="ICountryInfo"/>.
    /// </summary>
    public sealed class CountryInfo : ICountryInfo
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="CountryInfo"/> class.
        /// </summary>
        /// <param name="isUnderEmbargo">A value indicating whether this country is under trade embargo.</param>
        /// <param name="region">The specific <see cref="RegionInfo"/> instance for this country.</param>
        /// <exception cref="ArgumentNullException"><paramref name="region"/> is <c>null</c>.</exception>
        public CountryInfo(bool isUnderEmbargo, RegionInfo region)
        {
            IsUnderEmbargo = isUnderEmbargo;
            // A null region throws here, so Region is never null after construction.
            Region = Guard.NotNull(region, nameof(region));
        }


        /// <inheritdoc/>
        public bool IsUnderEmbargo { get; }

        /// <inheritdoc/>
        public RegionInfo Region { get; }


        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is CountryInfo other)
            {
                // Two instances are equal only when both the embargo flag and the region match;
                // hashing uses the same pair, so the two stay consistent.
                return IsUnderEmbargo.Equals(other.IsUnderEmbargo) && Region.Equals(other.Region);
            }
            return false;
        }


        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return (IsUnderEmbargo, Region).GetHashCode();
        }


        /// <inheritdoc/>
        public override string ToString()
        {
            return $"{Region.EnglishName} (is under embargo: {IsUnderEmbargo})";
        }
    }
}
