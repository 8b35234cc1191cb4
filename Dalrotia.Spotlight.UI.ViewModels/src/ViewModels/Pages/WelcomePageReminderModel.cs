/*
 * Records showings of the reminder welcome page under its own first-shown and count keys, while
 * sharing the last-shown key with the other welcome-page models. It also exposes a test-mode flag
 * read from the Local section.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using DryIoc;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  [ExportEx(typeof(IWelcomePageReminderModel))]
  internal sealed class WelcomePageReminderModel : IWelcomePageReminderModel
  {
    private const string FirstShown = "WelcomePageReminderFirstShown";
    private const string LastShown = "WelcomePageLastShown";
    private const string ShownCount = "WelcomePageReminderShownCount";
    private readonly IClock _clock;
    private readonly ICurrentUserSettings _userSettings;

    public WelcomePageReminderModel(ICurrentUserSettings userSettings, IClock clock)
    {
      _clock = clock;
      _userSettings = userSettings;
    }

    /// <summary>
    /// Any non-empty TestStartPage value turns test mode on. A missing setting falls back to the
    /// empty default and reads as off.
    /// </summary>
    public bool IsTestMode => !string.IsNullOrEmpty(_userSettings.Read(SettingsSections.Local, "TestStartPage", string.Empty));

    public void SavePageShownEvent()
    {
      // Written only while no first-shown value exists.
      _userSettings.Read<DateTime>(SettingsSections.Behavior, FirstShown).MatchNone(() => _userSettings.Write(SettingsSections.Behavior, FirstShown, _clock.Now));
      _userSettings.Write(SettingsSections.Behavior, LastShown, _clock.Now);
      uint count = _userSettings.Read<uint>(SettingsSections.Behavior, ShownCount, 0U);
      if (count == uint.MaxValue)
      {
        return;
      }
      _userSettings.Write(SettingsSections.Behavior, ShownCount, ++count);
    }
  }
}
