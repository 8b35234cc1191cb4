/*
 * Fills in a missing LicenseId on license resources by taking the resource Id and stripping a
 * trailing app ID.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [ExportEx(typeof(ILicenseIdCorrector))]
    internal class LicenseIdCorrector : ILicenseIdCorrector
    {
        public IEnumerable<Resource<LicenseInformation>> CorrectLicenseId(IEnumerable<Resource<LicenseInformation>> licenses)
        {
            // A null input yields an empty sequence. The result is lazy, so resources are changed
            // in place only as it is enumerated.
            return licenses?.Select(license => IsValidLicense(license) ? CorrectLicenseId(license) : license) ??
                   Enumerable.Empty<Resource<LicenseInformation>>();
        }

        private static Resource<LicenseInformation> CorrectLicenseId(Resource<LicenseInformation> license)
        {
            var appId = license.Attributes.App?.Id;
            // For example, Id "K42app7" with app ID "app7" gives "K42". Without an app ID, or when
            // the Id does not end with it, the Id is used unchanged.
            var correctedId = appId != null && license.Id.EndsWith(appId) ?
                                  license.Id.Substring(0, license.Id.Length - appId.Length) :
                                  license.Id;
            license.Attributes.LicenseId = correctedId;
            return license;
        }

        private static bool IsValidLicense(Resource<LicenseInformation> license)
        {
            // Resources that already have a LicenseId are passed through untouched, so enumerating
            // again changes nothing more.
            return license.Id != null && license.Attributes != null && license.Attributes.LicenseId == null;
        }
    }
}
