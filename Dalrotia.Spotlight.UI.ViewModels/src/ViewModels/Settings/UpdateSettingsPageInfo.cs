/*
 * Registers the update settings page under General with order 200, passing whether the protection
 * SDK is installed as the base's second argument.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.UI.Common.Settings;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    [ExportEx(typeof(ISettingsPageInfo))]
    public class UpdateSettingsPageInfo : SettingsPageInfo
    {
        public UpdateSettingsPageInfo(IEndpointProtectionInfo epInfo) : base("SettingsMenuItem_Update", epInfo.IsProtectionSdkInstalled, "imgIconSecuritySwu")
        {
        }

        public override string ParentKey => "General";

        public override float Order => 200;
    }
}
