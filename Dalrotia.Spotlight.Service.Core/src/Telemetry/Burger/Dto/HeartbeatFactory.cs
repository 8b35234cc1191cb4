/*
 * Assembles heartbeat data from the current licenses, the generated machine id and the connected
 * device. Licenses are gathered across every product and deduplicated. The main license is placed
 * last and flagged primary. Licenses that are neither pro nor trial are dropped.
 */
using System;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Service.Core.Devices;
using Dalrotia.Spotlight.Service.Core.Devices.Common;
using DryIocAttributes;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    [ExportEx(typeof(IHeartbeatFactory))]
    internal class HeartbeatFactory : IHeartbeatFactory
    {
        private readonly Licensing.ILicenseProvider _licenseProvider;
        private readonly IGeneratedDeviceInfo _generatedDeviceInfo;
        private readonly IDeviceProvider _deviceProvider;

        public HeartbeatFactory(Licensing.ILicenseProvider licenseProvider, IGeneratedDeviceInfo generatedDeviceInfo, IDeviceProvider deviceProvider)
        {
            _licenseProvider = licenseProvider;
            _generatedDeviceInfo = generatedDeviceInfo;
            _deviceProvider = deviceProvider;
        }

        public Heartbeat Create() =>
            new Heartbeat
            {
                Licenses = CreateLicenses(),
                HardwareId = _generatedDeviceInfo.GetMachineId(),
                DeviceId = CreateDeviceId()
            };

        private License[] CreateLicenses()
        {
            var mainLicense = _licenseProvider.GetMainLicense();
            // Example: two products return license L1 and the main license is L2, giving L1 (not
            // primary) then L2 (primary). A product whose license equals L2 is skipped here, so L2
            // appears only once.
            var licenses =
                Enum.GetValues(typeof(Spotlight.Common.Interface.Connect.Product))
                    .Cast<Spotlight.Common.Interface.Connect.Product>()
                    .Select(p => _licenseProvider.GetLicense(p))
                    .Where(l => l != null && l.LicenseId != mainLicense?.LicenseId)
                    .DistinctBy(l => l.LicenseId)
                    .Select(l => CreateLicense(l, false))
                    .Concat(
                        new Maybe<License>[]
                        {
                            CreateLicense(mainLicense, true)
                        });

            // Removes the None entries, so a missing or free main license leaves no primary entry.
            return licenses.GetItemsWithValue().ToArray();
        }

        private static Maybe<License> CreateLicense(LicenseInformation license, bool isPrimary)
        {
            // && binds tighter than ||, so this reads: null, or neither pro nor trial.
            if (license == null || !license.IsPro() && !license.IsTrial())
            {
                return Maybe.None;
            }

            return new License
            {
                Type = license.IsTrial() ? "trial" : "paid",
                AppId = license.App?.Id,
                Id = license.LicenseId,
                IsPrimary = isPrimary
            };
        }

        /// <summary>
        /// A missing device, or an id that is not a whole number in long range, gives null, which
        /// drops device_id from the JSON.
        /// </summary>
        private long? CreateDeviceId()
        {
            var maybeDevice = _deviceProvider.GetDevice();

            var maybeDeviceId = maybeDevice.Select(
                d =>
                {
                    long id;
                    return long.TryParse(d.Id, out id)
                        ? Maybe.Some(id)
                        : Maybe.None;
                });

            return maybeDeviceId.Match(id => (long?) id, () => null);
        }
    }
}
