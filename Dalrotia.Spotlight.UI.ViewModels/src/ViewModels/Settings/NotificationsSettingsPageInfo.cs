/*
 * Exports the notifications settings page descriptor under the "General" parent with Order 120,
 * which places it after the language page's 100.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Common.Settings;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    [ExportEx(typeof(ISettingsPageInfo))]
#pragma warning disable CS0618
    public class NotificationsSettingsPageInfo : SettingsPageInfo
    {
        public NotificationsSettingsPageInfo() : base("SettingsMenuItem_Notifications", true, "imgNotificationsOptionsLeftMenu")
        {
        }

        public override string ParentKey => "General";
        public override float Order => 120;
    }
#pragma warning restore CS0618
}
