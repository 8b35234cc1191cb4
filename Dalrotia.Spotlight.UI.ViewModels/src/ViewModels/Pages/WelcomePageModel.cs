/*
 * Keeps the welcome-page show count and last-shown time in the Behavior settings section.
 * SavePageShownEvent, used by the software-updater page, increments the count and stops at
 * uint.MaxValue. SaveLastPageImpression, used by the speedup page, sets the count straight to 5.
 * Both stamp the last-shown key that the reminder and activation models also write.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  [ExportEx(typeof(IWelcomePageModel))]
  internal sealed class WelcomePageModel : IWelcomePageModel
  {
    private readonly IClock _clock;
    private readonly ICurrentUserSettings _userSettings;
    private const string ShownCount = "WelcomePageShownCount";
    private const string LastShown = "WelcomePageLastShown";

    public WelcomePageModel(ICurrentUserSettings userSettings, IClock clock)
    {
      _clock = clock;
      _userSettings = userSettings;
    }

    public void SavePageShownEvent()
    {
      PersistLastShownTime(_clock.Now);
      uint count = GetPageShownCount();
      if (count == uint.MaxValue)
      {
        return;
      }
      PersistPageShownCount(++count);
    }

    public void SaveLastPageImpression()
    {
      PersistLastShownTime(_clock.Now);
      // Overwrites rather than increments: a count of 2 and a count of 9 both become 5.
      PersistPageShownCount(5);
    }

    private uint GetPageShownCount() => _userSettings.Read(SettingsSections.Behavior, ShownCount, 0U);

    private void PersistLastShownTime(DateTime lastShown) => _userSettings.Write(SettingsSections.Behavior, LastShown, lastShown);

    private void PersistPageShownCount(uint count) => _userSettings.Write(SettingsSections.Behavior, ShownCount, count);
  }
}
