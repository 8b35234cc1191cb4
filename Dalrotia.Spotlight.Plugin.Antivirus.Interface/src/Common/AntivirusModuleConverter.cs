/*
 * Maps antivirus modules to the protection module types used in telemetry through a switch in an
 * extension method, so callers can write module.ToTelemetryModuleType().
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
	public static class AntivirusModuleConverter
	{
		/// <summary>
		/// Four modules map one-to-one: Guard to system_protection, WebGuard to web_protection,
		/// MailGuard to mail_protection and ExtendedRansomware to ransomware_protection.
		/// </summary>
		public static ProtectionModuleType ToTelemetryModuleType(this AntivirusModule module)
		{
			switch (module)
			{
				case AntivirusModule.Guard: return ProtectionModuleType.system_protection;
				case AntivirusModule.WebGuard: return ProtectionModuleType.web_protection;
				case AntivirusModule.MailGuard: return ProtectionModuleType.mail_protection;
				case AntivirusModule.ExtendedRansomware: return ProtectionModuleType.ransomware_protection;
				// Every module not listed here is reported as unknown rather than throwing.
				default: return ProtectionModuleType.unknown;
			}
		}
	}
}
