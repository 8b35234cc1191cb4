using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
	/// <summary>
	/// Maps plugin modules to the shared telemetry module types.
	/// </summary>
	public static class AntivirusModuleConverter
	{
		public static ProtectionModuleType ToTelemetryModuleType(AntivirusModule module)
		{
			switch (module)
			{
				case AntivirusModule.Guard: return ProtectionModuleType.AntiVirus;
				case AntivirusModule.WebGuard: return ProtectionModuleType.WebProtection;
				case AntivirusModule.MailGuard: return ProtectionModuleType.MailProtection;
				case AntivirusModule.ExtendedRansomware: return ProtectionModuleType.RansomwareProtection;
				// Every module not listed here is reported as Unknown rather than throwing.
				default: return ProtectionModuleType.Unknown;
			}
		}
	}
}
