/*
 * Carries a password-protection flag together with its associated public key details.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
	public class AntivirusPasswordProtection
	{
		public bool IsPwdProtected { get; set; }

		public AntivirusPublicKey PublicKey { get; set; }
	}
}
