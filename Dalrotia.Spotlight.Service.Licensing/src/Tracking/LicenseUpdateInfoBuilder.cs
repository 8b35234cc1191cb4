/*
 * Compares previous and new license mappings by LicenseId and sorts them into the groups of
 * LicenseUpdateInfo, using the injected clock to decide which paid licenses are still active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Timer;
using ExportExAttribute = DryIocAttributes.ExportExAttribute;
using IfAlreadyExported = DryIocAttributes.IfAlreadyExported;

namespace Dalrotia.Spotlight.Service.Licensing.Tracking
{
    [ExportEx(typeof(ILicenseUpdateInfoBuilder), IfAlreadyExported.AppendNotKeyed)]
    internal class LicenseUpdateInfoBuilder : ILicenseUpdateInfoBuilder
    {
        private readonly IClock _clock;

        public LicenseUpdateInfoBuilder(IClock clock)
        {
            _clock = clock;
        }

        /// <summary>
        /// Example with previous {A active paid, B free} and new {A active paid, C}: both paid sets
        /// are {A}, so Keep is empty. Overwrite holds the new A, since B has no new match. B is the
        /// only mapping to be removed, and it is not paid, so CachedPaidNoLongerUsed is empty.
        /// NewFree is {C}.
        /// </summary>
        public LicenseUpdateInfo Build(
            ICollection<LicenseMapping> previousMappings,
            ICollection<LicenseMapping> newMappings)
        {
            var previousPaidMappings =
                previousMappings.Where(IsActivePaid).ToArray();

            var newPaidMappings =
                newMappings.Where(IsActivePaid).ToArray();

            // Previous active paid mappings whose LicenseId appears in no new active paid mapping.
            var keptMappings = previousPaidMappings.Where(l =>
                    newPaidMappings.All(nl => nl.License.LicenseId != l.License.LicenseId))
                .ToArray();

            // For each previous mapping outside Keep, takes the first new mapping with the same
            // LicenseId; a previous mapping with no match yields null, which NonNull drops.
            var overwritingMappings = previousMappings
                .Where(l => keptMappings.All(kl => kl.License.LicenseId != l.License.LicenseId))
                .Select(l => newMappings.FirstOrDefault(nl => nl.License.LicenseId == l.License.LicenseId))
                .NonNull()
                .ToArray();

            // Previous mappings whose LicenseId is not kept and is shared by no new mapping.
            var mappingsToBeRemoved = previousMappings
                .Where(l => keptMappings.All(kl => kl.License.LicenseId != l.License.LicenseId))
                .Where(l => overwritingMappings.All(ol => ol.License.LicenseId != l.License.LicenseId))
                .ToArray();

            var cachedPaidNoLongerUsed = previousPaidMappings.Where(l => mappingsToBeRemoved.Any(rl =>
                rl.License.LicenseId == l.License.LicenseId)).ToArray();


            // New mappings whose LicenseId matches none of the kept, overwriting or removed sets,
            // whatever their license type.
            var newFreeMappings = newMappings
                .Where(l => keptMappings.All(kl => kl.License.LicenseId != l.License.LicenseId))
                .Where(l => overwritingMappings.All(ol => ol.License.LicenseId != l.License.LicenseId))
                .Where(l => mappingsToBeRemoved.All(rl => rl.License.LicenseId != l.License.LicenseId))
                .ToArray();


            // DidUpdateAccounts is false only when the previous mappings had a profile mail
            // address and the new ones have none; two sets without any address give true, because
            // the previous set had none.
            var info = new LicenseUpdateInfo
            {
                NewPaid = newPaidMappings,
                NewFree = newFreeMappings,
                Keep = keptMappings,
                Overwrite = overwritingMappings,
                CachedPaidNoLongerUsed = cachedPaidNoLongerUsed,
                DidUpdateAccounts = BoundProfileExists(previousMappings) == false ||
                                    BoundProfileExists(newMappings)
            };
            return info;
        }

        /// <summary>
        /// Empty input, or input with only blank addresses, gives false.
        /// </summary>
        private static bool BoundProfileExists(IEnumerable<LicenseMapping> licenses) =>
            licenses
                .GroupBy(mapping => mapping.ProfileMailAddress)
                .Select(group => group.Key)
                .Any(mailAddress => string.IsNullOrWhiteSpace(mailAddress) == false);

        /// <summary>
        /// A license whose expiration equals the clock's current time still counts as not expired.
        /// </summary>
        private bool IsNotExpired(LicenseBase lic) =>
            lic.Expired == false && lic.GetExpirationDateAsUtc() >= _clock.UtcNow;

        /// <summary>
        /// ECFREE licenses never count as paid, whatever their dates.
        /// </summary>
        private bool IsActivePaid(LicenseMapping lic) => lic.License.Type != LicenseType.ECFREE && IsNotExpired(lic.License);
    }
}
