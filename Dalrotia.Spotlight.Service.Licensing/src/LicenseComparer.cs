/*
 * Orders license mappings so the preferred license sorts first: PRO and ANTIRESCUEKIT types come
 * ahead of all others, then a fixed product ranking decides, then more covered service IDs, and
 * last the later expiration. A negative result puts x before y, so an ascending OrderBy with this
 * comparer leaves the best candidate at the head. Both mappings and their License must be
 * non-null, since every step reads them.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Connect;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [ExportEx(typeof(IComparer<LicenseMapping>))]
    internal class LicenseComparer : IComparer<LicenseMapping>
    {
        public int Compare(LicenseMapping x, LicenseMapping y)
        {
            // license by type
            if (IsPro(x.License) && !IsPro(y.License))
            {
                return -1;
            }

            if (IsPro(y.License) && !IsPro(x.License))
            {
                return 1;
            }

            // Reached only when both or neither license is PRO-like, so the product ranking breaks
            // the tie.
            var xOrder = GetLicenseOrder(x.License);
            var yOrder = GetLicenseOrder(y.License);
            if (xOrder < yOrder)
            {
                return -1;
            }

            if (yOrder < xOrder)
            {
                return 1;
            }

            // license by product
            var sort = Comparer<int>.Default.Compare(x.ServiceIds.Length, y.ServiceIds.Length);
            // The service ID count is negated so the mapping covering more services comes first.
            // For example, counts 3 against 1 give a comparison of 1, which is returned as -1.
            if (sort != 0)
            {
                return -sort;
            }

            // by expiration date
            return -Comparer<System.DateTime>.Default.Compare(x.License.GetExpirationDateAsUtc(), y.License.GetExpirationDateAsUtc());
        }

        private static int GetLicenseOrder(LicenseInformation license)
        {
            // The matchers are tested in order, and the last one accepts anything. The index
            // therefore runs from 0 for Prime to 6 for none of the named kinds, and it is never
            // -1.
            var matchers = new List<System.Func<LicenseInformation, bool>>
            {
                l => l.IsPrime(),
                l => l.IsIsec(),
                l => l.IsAos(),
                l => l.IsTotalSecurity(),
                l => l.IsAvPro(),
                l => l.IsAdFree(),
                l => true
            };

            return matchers.FindIndex(matcher => matcher(license));
        }

        private static bool IsPro(LicenseInformation license)
        {
            return license.Type == LicenseType.PRO || license.Type == LicenseType.ANTIRESCUEKIT;
        }
    }
}
