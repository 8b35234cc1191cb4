/*
 * Driver product whose equality depends on display name alone. Equals and GetHashCode both look
 * only at DisplayName, so entries that differ in version, outdated flag or driver class still
 * compare equal.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts
{
    public sealed class Product : BaseProduct, IEquatable<Product>
    {
        public bool IsOutDated { get; set; }
        public bool IsDriver { get; set; }
        public string DriverClass { get; set; }

        private string UniqueId => $"{DisplayName}-{null}-{DisplayVersion}";

        public bool Equals(Product other)
        {
            return ReferenceEquals(this, other) ||
                    (other != null && IsSameProduct(other, false));
        }

        public override bool Equals(object obj)
        {
            // Requires the exact runtime type; because the class is sealed, this accepts any
            // Product.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            return obj is Product product && Equals(product);
        }

        public override string ToString()
        {
            // A null interpolates as empty, so a product named Driver at version 1.0 prints as
            // "Driver|1.0|".
            return $"{DisplayName}|{DisplayVersion}|{null}";
        }

        public override int GetHashCode()
        {
            // Hashes only DisplayName, consistent with Equals; a null name hashes to 0.
            return DisplayName?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Equals passes false here, so only DisplayName counts; passing true would also require
        /// equal DisplayVersion.
        /// </summary>
        private bool IsSameProduct(BaseProduct other, bool useVersionForCompare)
        {
            bool sameName = DisplayName == other.DisplayName;
            if(useVersionForCompare)
            {
                return sameName && DisplayVersion == other.DisplayVersion;
            }

            return sameName;
        }
    }
}
