/*
 * Contract with a SettingsChanged event and three DefaultResponse operations: removing all
 * domains, and modifying one allowed domain or one denied domain given as a string.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    public interface IWebProtectionElevatedSettingsDomainLists
    {
        event EventHandler SettingsChanged;

        DefaultResponse RemoveAllDomains();

        DefaultResponse ModifyAllowedDomain(string domain);

        DefaultResponse ModifyDeniedDomain(string domain);
    }
}
