/*
 * Holds separate access rights for the anti-malware, system and user principals.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp
{
	public struct AccessControlList
	{
		public AccessControlListRights AntiMalware { get; set; }
		public AccessControlListRights System { get; set; }
		public AccessControlListRights User { get; set; }
	}
}
