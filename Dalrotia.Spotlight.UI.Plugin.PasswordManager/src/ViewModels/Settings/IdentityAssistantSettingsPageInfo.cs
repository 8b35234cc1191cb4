/*
 * Registers the Identity Assistant entry in the settings menu under the Privacy parent, with sort
 * order 250 and its own label key and icon.
 */
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.Common.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels.Settings
{
    [ExportEx(typeof(ISettingsPageInfo), IfAlreadyExported.AppendNotKeyed)]
    public class IdentityAssistantSettingsPageInfo : SettingsPageInfo
    {
        public IdentityAssistantSettingsPageInfo()
            : base("SettingsMenuItem_IdentityAssistant", true, "imgIdentityAssistantLeftMenu")
        {
        }

        public override float Order => 250;

        public override string ParentKey => "Privacy";
    }
}
