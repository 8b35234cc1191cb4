/*
 * Publishes the current license as one stream. It merges licenses pushed through UpdateLicense
 * with those from the license service, and each service value is wrapped in a License.
 */
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Licensing;
using DryIocAttributes;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    [ExportEx(typeof(ILicenseModel), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class LicenseModel : ILicenseModel, IFakeLicenseModel, IDisposable
    {
        /// <summary>
        /// Starts with a free fixed license, so each subscriber gets a value at once, before the
        /// service reports anything.
        /// </summary>
        private readonly BehaviorSubject<ILicense> _licenseFeed = new BehaviorSubject<ILicense>(FakeLicense.CreateFree());

        public LicenseModel(ILicenseServiceClient licenseService)
        {
            // Null service values are filtered out before conversion, so the License constructor
            // never receives null from this path.
            LicenseFeed = _licenseFeed
                .Merge(licenseService.MainLicenseFeed.Where(l => l != null).Select(ToLicense));
        }

        public IObservable<ILicense> LicenseFeed { get; }

        public void Dispose() => _licenseFeed.Dispose();

        public void UpdateLicense(ILicense license)
            => _licenseFeed.OnNext(license);

        private static ILicense ToLicense(LicenseInformation license)
        {
            return new License(license);
        }
    }
}
