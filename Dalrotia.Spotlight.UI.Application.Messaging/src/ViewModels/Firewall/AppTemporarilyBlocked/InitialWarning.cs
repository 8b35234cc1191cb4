/*
 * Exposes the initial firewall warning's text and commands for one blocked application. Subtitle
 * and description are translated on each read and depend on whether the application changed and on
 * its trust level. The three commands come from the owner unchanged.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall.AppTemporarilyBlocked
{
    internal class InitialWarning : BindableBase, IViewModel
    {
        private readonly BlockedApplication _application;
        private readonly ITranslator _translator;

        public InitialWarning(BlockedApplication blockedApplication, ICommand allow, ICommand block, ICommand showRuleDetailsCommand, ITranslator translator)
        {
            _application = blockedApplication;
            _translator = translator;
            Allow = allow;
            Block = block;
            ShowRuleDetailsCommand = showRuleDetailsCommand;
        }

        /// <summary>
        /// ApplicationChanged picks the change-detected title, otherwise the blocked title.
        /// </summary>
        public string Subtitle => _translator.Translate(_application.ApplicationChanged 
            ? "FirewallNotificationInitialWarningAppChangeDetectedTitle"
            : "FirewallNotificationInitialWarningAppBlockedTitle");

        public string Name => _application.Name;
        /// <summary>
        /// The previous trust level is shown only for changed applications.
        /// </summary>
        public bool IsPreviousStatusShown => _application.ApplicationChanged;
        public bool IsTrusted => _application.CurrentTrustLevel == BlockedApplication.TrustLevel.Trusted;
        public string CurrentTrustLevel => GetStrTrustLevel(_application.CurrentTrustLevel);
        public string PreviousTrustLevel => GetStrTrustLevel(_application.PreviousTrustLevel);
        /// <summary>
        /// The chosen template is formatted with the application's name.
        /// </summary>
        public string Description =>  _translator.TranslateFormat(GetDescriptionLocId(), Name);
        public ICommand Allow { get; }
        public ICommand Block { get; }
        public ICommand ShowRuleDetailsCommand { get; }

        /// <summary>
        /// A change takes priority over trust: when ApplicationChanged is true, the change text is
        /// picked whatever the trust level. Otherwise Unknown picks the non-trusted text and
        /// Trusted picks the trusted one.
        /// </summary>
        private string GetDescriptionLocId()
        {
            if (_application.ApplicationChanged)
            {
                return "FirewallNotificationInitialWarningAppChangeDetectedDescription";
            }
            
            if (!IsTrusted)
            {
                return "FirewallNotificationInitialWarningAppBlockedNonTrustedDescription";
            }

            return "FirewallNotificationInitialWarningAppBlockedTrustedDescription";
        }
        
        private string GetStrTrustLevel(BlockedApplication.TrustLevel? trustLevel)
        {
            // Anything other than Trusted, including a null previous level, maps to the Unknown
            // label.
            return _translator.Translate(trustLevel == BlockedApplication.TrustLevel.Trusted 
                ? "FirewallNotificationInitialWarningTrustLevelTrusted"
                : "FirewallNotificationInitialWarningTrustLevelUnknown");
        }
    }
}
