/*
 * Decides whether two mappings, or two collections of them, hold the same data. Single mappings
 * match on mail address, on the same set of service IDs in any order, and on license equality
 * delegated to the injected comparer. Collections must have the same count and must match pair by
 * pair once both are sorted by ToString.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [ExportEx(typeof(IEqualityComparer<ICollection<LicenseMapping>>))]
    internal class LicenseMappingEqualityComparer : IEqualityComparer<ICollection<LicenseMapping>>, IEqualityComparer<LicenseMapping>
    {
        private readonly IEqualityComparer<LicenseInformation> _licenseComparer;

        public LicenseMappingEqualityComparer(IEqualityComparer<LicenseInformation> licenseComparer)
        {
            _licenseComparer = licenseComparer;
        }

        public bool Equals(ICollection<LicenseMapping> x, ICollection<LicenseMapping> y)
        {
            if (ReferenceEquals(x,y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x.Count != y.Count)
            {
                return false;
            }

            // Sorting both sides by the "LicenseId-AppId" text lines up mappings that were added
            // in a different order, so [a, b] equals [b, a].
            return x.OrderBy(mapping => mapping.ToString())
                .Zip(y.OrderBy(mapping => mapping.ToString()).ToArray(), Equals)
                .All(areEqual => areEqual);
        }

        public bool Equals(LicenseMapping x, LicenseMapping y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x.ProfileMailAddress != y.ProfileMailAddress)
            {
                return false;
            }

            // An empty symmetric difference means both arrays contain the same IDs, whatever their
            // order.
            if (x.ServiceIds.SymmetricDifference(y.ServiceIds).Any())
            {
                return false;
            }

            return _licenseComparer.Equals(x.License, y.License);
        }

        public int GetHashCode(ICollection<LicenseMapping> obj)
        {
            return obj.GetHashCode();
        }

        public int GetHashCode(LicenseMapping obj)
        {
            return obj.GetHashCode();
        }
    }
}
