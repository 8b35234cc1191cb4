/*
 * Holds the settings pages, lists the sub-pages of a parent key (null by default), selects a page
 * by key, and raises SelectedPageChanged.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Common.Settings
{
    public interface ISettingsPagesInfoContainer
    {
        ISettingsPageInfo SelectedPage { get; }

        event EventHandler SelectedPageChanged;

        IEnumerable<ISettingsPageInfo> GetSubPages(string? parentKey = null);

        IEnumerable<ISettingsPageInfo> AllPages { get; }

        void SelectPage(string key);
    }
}
