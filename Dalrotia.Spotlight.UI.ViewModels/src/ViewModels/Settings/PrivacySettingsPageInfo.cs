/*
 * Registers the privacy settings page as an ISettingsPageInfo with order 200, passing true as the
 * base's second argument and giving no icon argument.
 */
using Dalrotia.Spotlight.UI.Common.Settings;
using System.ComponentModel.Composition;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    [ExportEx(typeof(ISettingsPageInfo))]
    public class PrivacySettingsPageInfo : SettingsPageInfo
    {
        public PrivacySettingsPageInfo() : base("SettingsMenuItem_Privacy", true)
        {
        }

        public override float Order => 200;
    }
}
