/*
 * Registers the log settings page as an ISettingsPageInfo nested under General with order 300,
 * passing whether the protection SDK is installed as the base's second argument.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.UI.Common.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings.LogSettings
{
    [ExportEx(typeof(ISettingsPageInfo))]
    public class LogSettingsPageInfo : SettingsPageInfo
    {
        public LogSettingsPageInfo(IEndpointProtectionInfo epInfo) : base("SettingsMenuItem_Log", epInfo.IsProtectionSdkInstalled, "imgIconLogs")
        {
        }

        public override string ParentKey => "General";

        /// <summary>
        /// The update page, a sibling under General, uses 200.
        /// </summary>
        public override float Order => 300;
    }
}
