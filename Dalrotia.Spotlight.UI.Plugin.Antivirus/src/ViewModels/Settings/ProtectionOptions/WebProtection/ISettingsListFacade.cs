/*
 * Facade contract over a string list setting. Get wraps a List<string> in GetSettingResponse, Add
 * and Remove take one domain and return a DefaultResponse, and SettingsChanged signals updates.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    public interface ISettingsListFacade
    {
        event EventHandler SettingsChanged;

        GetSettingResponse<List<string>> Get();

        DefaultResponse Add(string domain);

        DefaultResponse Remove(string domain);
    }
}
