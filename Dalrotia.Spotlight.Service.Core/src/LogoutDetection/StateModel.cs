/*
 * Persists the login-to-reactivate flow as a single global Enterprise setting, plus a per-user
 * counter of how often the login page was shown. An unset state reads as Inapplicable.
 * SetAsAffected moves any state except Completed to LoginPending, and CompleteFlow moves any state
 * except Reset to Completed. ResetFlow forces Reset and zeroes the current user's counter. The
 * flow should start only while the state is LoginPending. Each increment of the counter can end
 * the flow once it reaches five, but that has no effect while the state is Reset.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.LogoutDetection
{
    [ExportEx(typeof(IStateModel))]
    internal class StateModel : IStateModel
    {
        private readonly IGlobalSettings _globalSettings;
        private readonly ISettingsFactory _settingsFactory;

        public StateModel(IGlobalSettings globalSettings, ISettingsFactory settingsFactory)
        {
            _globalSettings = globalSettings;
            _settingsFactory = settingsFactory;
        }

        public void SetAsAffected()
        {
            var currentState = _globalSettings.Read(
                SettingsSections.Enterprise,
                "LoginToReactivateLicenseState",
                State.Inapplicable);

            // Completed is sticky against this call: once completed, a later logout or
            // unregistered check cannot reopen the flow, and only ResetFlow can move it away from
            // Completed.
            if (currentState != State.Completed)
            {
                _globalSettings.Write(SettingsSections.Enterprise, "LoginToReactivateLicenseState", State.LoginPending);
            }
        }

        public void CompleteFlow()
        {
            var currentState = _globalSettings.Read(
                SettingsSections.Enterprise, 
                "LoginToReactivateLicenseState", 
                State.Inapplicable);

            // Reset blocks completion. After a login reset, the flow can be completed again only
            // after SetAsAffected has first moved the state to LoginPending.
            if (currentState != State.Reset)
            {
                _globalSettings.Write(
                    SettingsSections.Enterprise,
                    "LoginToReactivateLicenseState",
                    State.Completed);
            }
        }

        public bool ShouldStartFlow()
        {
            return _globalSettings.Read(
                SettingsSections.Enterprise, 
                "LoginToReactivateLicenseState", 
                State.Inapplicable) == State.LoginPending;
        }

        public void ResetFlow()
        {
            _globalSettings.Write(
                SettingsSections.Enterprise,
                "LoginToReactivateLicenseState",
                State.Reset);

            // The counter is per user and only exists when there is a current active user. Without
            // one, only the global state is reset.
            _settingsFactory.GetCurrentActiveUser()
                .MatchSome(userSettings =>
                {
                    userSettings.Write(
                        SettingsSections.User, 
                        "LoginToReactivateLicensePageShownCount",
                        0u);
                });
        }

        public void IncreaseLoginPageShownCount()
        {
            _settingsFactory.GetCurrentActiveUser().MatchSome(userSettings =>
            {
                var shownCount = userSettings.Read(
                    SettingsSections.User,
                    "LoginToReactivateLicensePageShownCount",
                    0u);

                // The increment saturates at uint.MaxValue instead of wrapping to zero. At the cap
                // nothing is written, but the threshold check below still passes.
                if (shownCount != uint.MaxValue)
                {
                    shownCount++;

                    userSettings.Write(
                        SettingsSections.User,
                        "LoginToReactivateLicensePageShownCount",
                        shownCount);
                }

                // For example, a stored count of 4 becomes 5, is written, and 5 >= 5 calls
                // CompleteFlow. Every later call also reaches CompleteFlow, which still honours
                // the Reset guard.
                if (shownCount >= 5)
                {
                    CompleteFlow();
                }
            });
        }
    }
}
