/*
 * Links one license to the profile mail address it came from and to the service IDs it covers.
 */
using System;
using Dalrotia.Acp.Resources.ConnectClient;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [Serializable]
    public class LicenseMapping
    {
        public LicenseMapping()
        {

        }

        public LicenseMapping(string profileMailAddress, LicenseInformation license, string[] serviceIds)
        {
            ProfileMailAddress = profileMailAddress;
            License = license;
            ServiceIds = serviceIds;
        }

        public string ProfileMailAddress { get; set; }

        public LicenseInformation License { get; set; }

        public string[] ServiceIds { get; set; }

        public override string ToString()
        {
            // Gives "LicenseId-AppId", which is used as the sort key when whole mapping lists are
            // compared. License and its App must not be null here.
            return License.LicenseId + "-" + License.App.Id;
        }
    }
}
