/*
 * Decides whether the firewall welcome page should be shown and records that it was. The generic
 * welcome page variant consults it rather than it offering a page itself. Once OnWelcomePageShown
 * writes the UI flag, ShouldShowWelcomePage returns false from then on.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage
{
    [ExportEx(typeof(IWelcomePageFirewallLogic))]
    public class WelcomePageFirewallLogic : IWelcomePageFirewallLogic
    {
        private const string FirewallStartPageKey = "WelcomePageFirewallShown";
        private static readonly Version MinimumVersion = new Version("1.0.2304.691");

        private readonly IReadOnlyProductFeatureSet _featureSet;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;

        public WelcomePageFirewallLogic(IReadOnlyProductFeatureSet featureSet, IEndpointProtectionInfo endpointProtectionInfo)
        {
            _featureSet = featureSet;
            _endpointProtectionInfo = endpointProtectionInfo;
        }

        public bool ShouldShowWelcomePage(ISettings userSettings)
        {
            // All four conditions must hold: the integrated firewall flag is on, the SDK flag is
            // off, the page has not been shown yet, and endpoint protection supports the firewall
            // in a new enough version.
            return ShowIntegratedFirewall && !UseIntegratedFirewallSdk
                   && !FirewallStartPageAlreadyShown(userSettings)
                   && IsFirewallSupportedByEpp;
        }

        public void OnWelcomePageShown(ISettings userSettings)
        {
            userSettings.Write(SettingsSections.UserInterface, FirewallStartPageKey, true);
        }

        private bool IsFirewallSupportedByEpp => _endpointProtectionInfo.IsFirewallSupported && IsEppVersionSufficient;
        
        private bool IsEppVersionSufficient
        {
            get
            {
                Maybe<Version> version = _endpointProtectionInfo.Version;
                // The comparison is strict, so a version equal to MinimumVersion, or no known
                // version, fails.
                return version.Select(v => v > MinimumVersion).ValueOr(false);
            }
        }

        /// <summary>
        /// A null answer from Contains counts as the feature being off.
        /// </summary>
        private bool ShowIntegratedFirewall => _featureSet.Contains("EnableIntegratedFirewall") ?? false;
        private bool UseIntegratedFirewallSdk => _featureSet.Contains("IntegratedFirewallSdk") ?? false;

        private bool FirewallStartPageAlreadyShown(ISettings userSettings)
        {
            return userSettings.Read(SettingsSections.UserInterface, FirewallStartPageKey, false);
        }
    }
}
