/*
 * Data shapes read from the old license cache settings. V2 keeps a mail address, tag and license
 * per entry, and V1 keeps JSON:API license resources; both carry the app list.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Spotlight.Service.Licensing.Cache.Legacy
{
	internal struct RegistryStoredLicense
	{
		public string ProfileMailAddress;
		public long Tag;
		public LicenseInformation License;
	}
	
	internal class RegistryLicenseStorageDataV2
	{
		public List<RegistryStoredLicense> Licenses { get; set; }
		
		public List<Resource<App>> Apps { get; set; }
	}

	internal class RegistryLicenseStorageDataV1
	{
		public List<Resource<LicenseInformation>> Licenses { get; set; }
		
		public List<Resource<App>> Apps { get; set; }
	}
}
