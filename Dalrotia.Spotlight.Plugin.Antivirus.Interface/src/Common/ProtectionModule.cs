/*
 * Immutable pair of an antivirus module and its status, both fixed by the constructor.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
	public class ProtectionModule
	{
		public ProtectionModule(AntivirusModule module, AntivirusModuleStatus status)
		{
			Module = module;
			Status = status;
		}

		public AntivirusModule Module { get; }

		public AntivirusModuleStatus Status { get; }
	}
}
