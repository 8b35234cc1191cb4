/*
 * Exposes the shared settings base class through the global settings interface, adding nothing
 * beyond a constructor that forwards its storage.
 */
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Core.Interface.Settings
{
    public class GlobalSettings : Dalrotia.Spotlight.Common.Utils.Settings.Settings, IGlobalSettings
	{
		public GlobalSettings(IKeyValueStorage storage)
			: base(storage)
		{
		}
	}
}
