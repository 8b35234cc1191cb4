/*
 * Registers the real-time protection page as an ISettingsPageInfo export under the
 * "ProtectionOptions" parent at order 100, passing "SettingsRealTimeProtectionMenuOption" to the
 * base class.
 */
using Dalrotia.Spotlight.UI.Common.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.RtpSettings
{
	[ExportEx(typeof(ISettingsPageInfo))]
	public class RtpSettingsPageInfo : SettingsPageInfo
	{
		public RtpSettingsPageInfo() : base("SettingsRealTimeProtectionMenuOption")
		{
		}

		public override string ParentKey => "ProtectionOptions";

		public override float Order => 100;
	}
}
