/*
 * Gives the UI a typed client for the firewall host and an upsell flow for the firewall license.
 * FirewallServiceClient forwards every firewall query and change through the inherited
 * SendCommand, which targets the host contract named by HostServiceType, and exposes the callback
 * events UI code subscribes to. FirewallUpsellFlow reads the FirewallProtection license feature,
 * turns the license provider's Updated event into an observable of that flag, and runs the shared
 * upsell flow only while the feature is absent. Both are registered for dependency injection under
 * their interfaces.
 */
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Services;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Response;
using Dalrotia.Spotlight.Common.Interface.Response;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Serilog;
using System.Threading.Tasks;
using System.Threading;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.Common.Url;
using System.Reactive.Linq;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Services
{
    /// <summary>
    /// Every operation is a one-line pass-through: the generic argument of SendCommand fixes the
    /// response type, and the args object, when given, is passed along as the command payload;
    /// parameterless methods send no payload.
    /// </summary>
    [ExportEx(typeof(IFirewallServiceClient))]
    public class FirewallServiceClient : ClientBaseService, IFirewallServiceClient
    {
        public FirewallServiceClient(IClientCommunicationService communicationService) : base(communicationService)
        {
        }
        #region ClientBaseService

        /// <summary>
        /// The base class is given IFirewallServiceHost as the remote contract that these commands
        /// are addressed to.
        /// </summary>
        protected override Type HostServiceType => typeof(IFirewallServiceHost);

        #endregion    

        #region Ula callbacks

        /// <summary>
        /// No code in this class raises these events, so subscribers only get them when something
        /// else in the client raises them.
        /// </summary>
        public event EventHandler<NetworkListArgs> NetworkListReady;
        public event EventHandler<NetworkCategoryChangeFinishedArgs> NetworkProfileChangeFinished;
        public event EventHandler<FirewallStateArgs> StatusChanged;
        public event EventHandler<DefaultArgs> ConfigurationChanged;
        public event EventHandler<DefaultArgs> IntruderProtectionConfigurationChanged;
        public event EventHandler<FirewallProviderChangedArgs> FirewallProviderChanged;
        public event EventHandler<FirewallAppInspectedArgs> FirewallAppInspected;
        #endregion

        public FirewallProviderResponse GetFirewallProvider()
        {
            return SendCommand<FirewallProviderResponse>();
        }

        public DefaultResponse RefreshCurrentNetworks() 
        { 
            return SendCommand<DefaultResponse>();
        }

        public FirewallConnectionNameResponse GetConnectionName()
        {
            return SendCommand<FirewallConnectionNameResponse>();
        }

        public FirewallStatusResponse GetStatus()
        {
            return SendCommand<FirewallStatusResponse>();
        }

        public DefaultResponse SetNetworkCategory(NetworkCategoryArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse SetFirewallState(FirewallStateArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public FirewallSettingsResponse GetSettings()
        {
            return SendCommand<FirewallSettingsResponse>();
        }

        public DefaultResponse SetAutoAllowTrustedApps(FirewallSettingArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse SetAutoBlockIntruders(FirewallSettingArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        } 

         /// <summary>
         /// App rules and IP rules form two parallel sets of get, details, add, update, remove and
         /// clear calls; they share RuleDetailsArgs, UpdateRuleArgs and RemoveRuleArgs, and only
         /// the add arguments and the response types differ.
         /// </summary>
         public AppRulesResponse GetRules()
        {
            return SendCommand<AppRulesResponse>();
        }

        public AppRuleDetailsResponse GetRuleDetails(RuleDetailsArgs args)
        {
            return SendCommand<AppRuleDetailsResponse>(args);
        }

        public DefaultResponse AddRule(AddAppRuleArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse UpdateRule(UpdateRuleArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse RemoveRule(RemoveRuleArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse ClearRules()
        {
            return SendCommand<DefaultResponse>();
        }

        public IpRulesResponse GetIpRules()
        {
            return SendCommand<IpRulesResponse>();
        }

        public IpRuleDetailsResponse GetIpRuleDetails(RuleDetailsArgs args)
        {
            return SendCommand<IpRuleDetailsResponse>(args);
        }

        public DefaultResponse AddIpRule(AddIpRuleArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse UpdateIpRule(UpdateRuleArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse RemoveIpRule(RemoveRuleArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse ClearIpRules()
        {
            return SendCommand<DefaultResponse>();
        }

        public DefaultResponse EnableFirewallFeature()
        {
            return SendCommand<DefaultResponse>();
        }
    }

    internal interface IFirewallInfo
    {
        bool IsIntegratedSdk { get;  }
    }

    /// <summary>
    /// Injected as IFirewallUpsellFlow; it combines the license feature check with the general
    /// upsell flow and never lets an exception escape RunAsync.
    /// </summary>
    [ExportEx(typeof(IFirewallUpsellFlow))]
    class FirewallUpsellFlow : IFirewallUpsellFlow
    {
        private readonly ILicenseFeatureProvider _licenseFeatures;
        private readonly IUpsellFlow _upsellFlow;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FirewallUpsellFlow>();

        public FirewallUpsellFlow(ILicenseFeatureProvider licenseFeatures, IUpsellFlow upsellFlow)
        {
            _licenseFeatures = licenseFeatures;
            _upsellFlow = upsellFlow;
            // FromEventPattern attaches a handler to Updated for each subscriber and re-reads
            // IsLicensePurchased on every raise, so each value reflects the license at that
            // moment; nothing is emitted before the first Updated, so callers that need the
            // current state read IsLicensePurchased directly.
            IsLicensePurchasedFeed = Observable
                .FromEventPattern(_licenseFeatures, nameof(_licenseFeatures.Updated))
                .Select(_ => IsLicensePurchased);
        }

        public bool IsLicensePurchased => _licenseFeatures.HasFeature(LicenseFeature.FirewallProtection);

        public IObservable<bool> IsLicensePurchasedFeed { get; }

        public async Task<PurchaseFlowResult> RunAsync(CancellationToken cancellationToken)
        {
            try
            {
                // An already licensed user gets Purchased straight away and is never shown the
                // upsell.
                if (IsLicensePurchased)
                {
                    return PurchaseFlowResult.Purchased;
                }

                // The window source and the "firewall_protection" identifier are passed as they
                // are to the shared upsell flow, and its result is returned unchanged.
                var result = await _upsellFlow.RunAsync(
                    UrlSource.FirewallMainWindow,
                    "firewall_protection");
                _logger.Debug("Firewall Purchase flow result: {Result}", result);
                return result;
            }
            catch (Exception e)
            {
                // Any exception, including one from cancellation, is logged and reported as
                // Failed, so callers only ever get a PurchaseFlowResult back.
                _logger.Error(e, "Failed to run upsell flow");
                return PurchaseFlowResult.Failed;
            }
        }
    }
}
