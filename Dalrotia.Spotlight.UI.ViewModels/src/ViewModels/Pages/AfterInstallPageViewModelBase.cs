/*
 * Base for after-install pages that records when such a page is shown. Each time the view is
 * shown, it writes the current time from the injected IClock under "AfterInstallPageShown" in the
 * transient-state settings section. It then sets the shown indicator, and only after that runs
 * StartPageViewModel's handling, so both records exist before the base class reacts.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using Dalrotia.Spotlight.UI.Common.Interface.Settings;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Helper;
    using Core.Ui.Navigation;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using Dalrotia.Spotlight.Common.Utils.Timer;

    public abstract class AfterInstallPageViewModelBase : StartPageViewModel
    {
        private readonly IAfterInstallPageIsShownIndicator _afterInstallPageIsShownIndicator;
        private readonly IClock _clock;

        protected AfterInstallPageViewModelBase(ICurrentUserSettings userSettings, INavigationService navigationService, ISmartScanFlow smartScanFlow,
            IAfterInstallPageIsShownIndicator afterInstallPageIsShownIndicator, IClock clock)
            : base(userSettings, navigationService, smartScanFlow)
        {
            _afterInstallPageIsShownIndicator = afterInstallPageIsShownIndicator;
            _clock = clock;
        }

        public override void OnViewIsShown()
        {
            // The time comes from the injected IClock, so a substituted clock controls the stored
            // value.
            UserSettings.Write(SettingsSections.TransientState, "AfterInstallPageShown", _clock.Now);
            _afterInstallPageIsShownIndicator.Set();
            base.OnViewIsShown();
        }
    }
}
