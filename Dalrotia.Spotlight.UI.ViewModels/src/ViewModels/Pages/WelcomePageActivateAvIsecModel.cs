/*
 * Records each showing of the activation welcome page in the Behavior settings section: the
 * first-shown time once, the last-shown time on every call, and a running show count. The
 * last-shown key is the same one written by WelcomePageModel and WelcomePageReminderModel, so all
 * three share one timestamp.
 */
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  [ExportEx(typeof(IWelcomePageActivateAvIsecModel))]
  internal sealed class WelcomePageActivateAvIsecModel : IWelcomePageActivateAvIsecModel
  {
    private const string FirstShown = "WelcomePageActivateAvIsecFirstShown";
    private const string LastShown = "WelcomePageLastShown";
    private const string ShownCount = "WelcomePageActivateAvIsecShownCount";
    private readonly IClock _clock;
    private readonly ICurrentUserSettings _userSettings;

    public WelcomePageActivateAvIsecModel(
      ICurrentUserSettings userSettings,
      IClock clock)
    {
      _clock = clock;
      _userSettings = userSettings;
    }

    public void SavePageShownEvent()
    {
      // MatchNone runs the write only when the read yields no value, so an existing first-shown
      // time is never overwritten.
      _userSettings.Read<System.DateTime>(SettingsSections.Behavior, FirstShown).MatchNone(() => _userSettings.Write(SettingsSections.Behavior, FirstShown, _clock.Now));
      _userSettings.Write(SettingsSections.Behavior, LastShown, _clock.Now);
      uint count = _userSettings.Read<uint>(SettingsSections.Behavior, ShownCount, 0U);
      // At uint.MaxValue the count stays put instead of wrapping to 0 on increment.
      if (count == uint.MaxValue)
      {
        return;
      }
      _userSettings.Write(SettingsSections.Behavior, ShownCount, ++count);
    }
  }
}
