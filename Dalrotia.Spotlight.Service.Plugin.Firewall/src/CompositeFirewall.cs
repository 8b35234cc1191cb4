/*
 * Presents one firewall to callers by forwarding every operation and property to whichever
 * provider is currently active: the endpoint protection firewall or the Windows firewall. The
 * choice is made in the constructor and made again each time the license provider raises Updated.
 * Switching detaches the old provider's events, and stops its engine if it is the endpoint
 * protection firewall. It then attaches to the new provider and starts its engine, but only when
 * the stored enabled setting is on. Events from the active provider are raised again with this
 * object as sender, so subscribers keep their handlers across switches.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Firewall;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    [ExportEx(typeof(ICompositeFirewall))]
    sealed class CompositeFirewall : ICompositeFirewall
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<CompositeFirewall>();

        private readonly IWindowsFirewall _windowsFirewall;
        private readonly IEndpointProtectionFirewall _endpointProtectionFirewall;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IDisposable _licenseSubscription;
        /// <summary>
        /// Serialises the deactivate, assign and activate steps of a provider switch. The
        /// forwarding members do not take it.
        /// </summary>
        private readonly object _locker = new object();
        private readonly IProductFeatureSet _productFeatureSet;
        private readonly IFirewallSettingsStorage _firewallSettingsStorage;

        /// <summary>
        /// The provider that every member forwards to. It is replaced only inside the lock but read
        /// without it, so a call made during a switch may reach either provider.
        /// </summary>
        private IFirewall _activeFirewall;

        public CompositeFirewall(
            ILicenseFeatureProvider licenseFeatureProvider,
            IWindowsFirewall windowsFirewall,
            IEndpointProtectionFirewall endpointProtectionFirewall,
            IFirewallSettingsStorage firewallSettingsStorage,
            IEndpointProtectionInfo endpointProtectionInfo,
            IProductFeatureSet productFeatureSet)
        {
            _licenseFeatureProvider = licenseFeatureProvider;
            _windowsFirewall = windowsFirewall;
            _endpointProtectionFirewall = endpointProtectionFirewall;
            _firewallSettingsStorage = firewallSettingsStorage;
            _endpointProtectionInfo = endpointProtectionInfo;
            _productFeatureSet = productFeatureSet;

            // Each license update runs the public UpdateActiveFirewall, which switches providers
            // and raises events only if the preferred provider changed. The subscription is kept
            // so Dispose can end it.
            _licenseSubscription = Observable.FromEventPattern(_licenseFeatureProvider, nameof(_licenseFeatureProvider.Updated))
                .Subscribe(_ => UpdateActiveFirewall());

            // The first activation uses the private overload with no old provider, so
            // ProviderChanged and StatusChanged are not raised here; no handler could be attached
            // before the constructor returns anyway.
            UpdateActiveFirewall(null, PreferredFirewall);
        }

        public event EventHandler<FirewallProviderType> ProviderChanged;

        public event EventHandler<FirewallStatus> StatusChanged;

        public event EventHandler ConfigurationChanged;
        public event EventHandler IntruderProtectionConfigurationChanged;
        public event EventHandler<AppRuleEventArgs> AppInspected;
        public event EventHandler<IpRuleEventArgs> IntruderProtectionAlert;

        /// <summary>
        /// These properties read the active provider on each call, so their values change after a
        /// switch without any notice beyond ProviderChanged.
        /// </summary>
        public FirewallProviderType ProviderType => _activeFirewall.ProviderType;

        public bool IsSupported => _activeFirewall.IsSupported;

        public bool IsActive => _activeFirewall.IsActive;

        public string Name => _activeFirewall.Name;

        /// <summary>
        /// Both conditions must hold to pick the endpoint protection firewall. A product feature
        /// flag that Contains cannot decide becomes false through GetValueOrDefault, so a licensed
        /// but unflagged product stays on the Windows firewall.
        /// </summary>
        private IFirewall PreferredFirewall =>
            _licenseFeatureProvider.HasFeature(LicenseFeature.EndpointSdkIntegration) && _productFeatureSet.Contains("IntegratedFirewallSdk").GetValueOrDefault()
                ? _endpointProtectionFirewall
                : _windowsFirewall;

        public bool EnableFirewall()
        {
            // The stored flag takes the provider's immediate result. WindowsFirewall returns true
            // before its background work finishes, so the flag reads enabled even if that work
            // later fails. ActivateFirewall reads this flag to decide whether to start the
            // endpoint engine.
            return _firewallSettingsStorage.IsFirewallEnabled = _activeFirewall.EnableFirewall();
        }

        public bool DisableFirewall()
        {
            var result = _activeFirewall.DisableFirewall();
            // Stored as the inverse of the result: a successful disable stores false, and a failed
            // one stores true.
            _firewallSettingsStorage.IsFirewallEnabled = !result;
            return result;
        }

        public Maybe<FirewallSettings> GetSettings()
        {
            return _activeFirewall.GetSettings();
        }

        public bool SetAutoAllowTrustedApps(bool state)
        {
            return _activeFirewall.SetAutoAllowTrustedApps(state);
        }

        public bool SetAutoBlockIntruders(bool state)
        {
            return _activeFirewall.SetAutoBlockIntruders(state);
        }

        public bool SetNetworkCategory(Guid networkId, NetworkCategory category)
        {
            return _activeFirewall.SetNetworkCategory(networkId, category);
        }

        public IReadOnlyCollection<Network> GetConnectedNetworks()
        {
            return _activeFirewall.GetConnectedNetworks();
        }

        public string GetConnectionName()
        {
            return _activeFirewall.GetConnectionName();
        }

        public List<Rule> GetRules()
        {
            return _activeFirewall.GetRules();
        }

        public Maybe<RuleDetails> GetRuleDetails(string ruleId)
        {
            return _activeFirewall.GetRuleDetails(ruleId);
        }

        public bool AddRule(string path, RuleAction ruleAction)
        {
            return _activeFirewall.AddRule(path, ruleAction);
        }

        public bool UpdateRule(string ruleId, RuleAction ruleAction)
        {
            return _activeFirewall.UpdateRule(ruleId, ruleAction);
        }

        public bool RemoveRule(string ruleId)
        {
            return _activeFirewall.RemoveRule(ruleId);
        }

        public bool ClearRules()
        {
            return _activeFirewall.ClearRules();
        }

        public List<IpRule> GetIpRules()
        {
            return _activeFirewall.GetIpRules();
        }

        public Maybe<IpRuleDetails> GetIpRuleDetails(string ruleId)
        {
            return _activeFirewall.GetIpRuleDetails(ruleId);
        }

        public AddIpRuleResult AddIpRule(string ipAddress, RuleAction ruleAction)
        {
            return _activeFirewall.AddIpRule(ipAddress, ruleAction);
        }

        public bool UpdateIpRule(string ruleId, RuleAction ruleAction)
        {
            return _activeFirewall.UpdateIpRule(ruleId, ruleAction);
        }

        public bool RemoveIpRule(string ruleId)
        {
            return _activeFirewall.RemoveIpRule(ruleId);
        }

        public bool ClearIpRules()
        {
            return _activeFirewall.ClearIpRules();
        }

        public bool ApplyInspectAnswer(int inspectId, RuleAction ruleAction)
        {
            return _activeFirewall.ApplyInspectAnswer(inspectId, ruleAction);
        }

        /// <summary>
        /// Ends only the license subscription, so later license updates no longer switch providers.
        /// </summary>
        public void Dispose()
        {
            _licenseSubscription.Dispose();
        }

        /// <summary>
        /// Compares the active provider with the current preference. Events are raised only when a
        /// switch actually happened, and in this order: ProviderChanged first, then StatusChanged.
        /// </summary>
        public void UpdateActiveFirewall()
        {
            var newFirewall = PreferredFirewall;
            if (!UpdateActiveFirewall(_activeFirewall, newFirewall))
            {
                return;
            }

            ProviderChanged?.Invoke(this, newFirewall.ProviderType);
            // The status is read from the new provider's IsActive at this moment, not from a
            // stored value.
            StatusChanged?.Invoke(this, newFirewall.IsActive ? FirewallStatus.Enabled : FirewallStatus.Disabled);
        }

        private bool UpdateActiveFirewall(IFirewall oldFirewall, IFirewall newFirewall)
        {
            // Same instance means nothing to do. This check runs before the lock, and the false
            // result tells the public caller to skip its events.
            if (ReferenceEquals(oldFirewall, newFirewall))
            {
                return false;
            }

            lock (_locker)
            {
                // The old provider is detached before the field changes, so none of its events are
                // forwarded once the new provider is in place.
                DeactivateFirewall(oldFirewall);
                _activeFirewall = newFirewall;
                ActivateFirewall(newFirewall);
            }

            // oldFirewall is null on the constructor's first call, which the log records as
            // "null".
            _logger.Debug("Successfully switched firewall from {Old} to {New}", oldFirewall?.GetType().Name ?? "null", newFirewall.GetType().Name);
            return true;
        }

        private void DeactivateFirewall(IFirewall firewall)
        {
            if (firewall == null)
            {
                return;
            }

            // Only the endpoint protection firewall has an engine to stop. The Windows firewall is
            // merely unsubscribed.
            if (firewall is IEndpointProtectionFirewall endpointProtectionFirewall)
            {
                endpointProtectionFirewall.DisableEngine();
            }

            // Each handler removed here matches one added in ActivateFirewall; the two lists must
            // stay in step, or a replaced provider keeps raising events through this object.
            firewall.StatusChanged -= OnStatusChanged;
            firewall.ConfigurationChanged -= OnConfigurationChanged;
            firewall.IntruderProtectionConfigurationChanged -= OnIntruderProtectionConfigurationChanged;
            firewall.AppInspected -= OnAppInspected;
            firewall.IntruderProtectionAlert -= OnIntruderProtectionAlert;
        }

        private void ActivateFirewall(IFirewall firewall)
        {
            firewall.StatusChanged += OnStatusChanged;
            firewall.ConfigurationChanged += OnConfigurationChanged;
            firewall.IntruderProtectionConfigurationChanged += OnIntruderProtectionConfigurationChanged;
            firewall.AppInspected += OnAppInspected;
            firewall.IntruderProtectionAlert += OnIntruderProtectionAlert;

            // The engine starts only when the stored enabled flag is on, so a firewall the user
            // disabled stays off after a license-driven switch.
            if (firewall is IEndpointProtectionFirewall endpointProtectionFirewall && _firewallSettingsStorage.IsFirewallEnabled)
            {
                endpointProtectionFirewall.EnableEngine();

                // When the endpoint product does not support changing the auto-allow option, it is
                // forced on each time this provider is activated.
                if (!_endpointProtectionInfo.IsChangingAutoAllowTrustedAppsSupported)
                {
                    endpointProtectionFirewall.SetAutoAllowTrustedApps(true);
                }
            }
        }

        /// <summary>
        /// This and the following handlers raise the matching public event with this object as
        /// sender, hiding which provider produced it.
        /// </summary>
        private void OnStatusChanged(object sender, FirewallStatus e)
        {
            StatusChanged?.Invoke(this, e);
        }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            ConfigurationChanged?.Invoke(this, e);
        }

        private void OnIntruderProtectionConfigurationChanged(object sender, EventArgs e)
        {
            IntruderProtectionConfigurationChanged?.Invoke(this, e);
        }

        private void OnAppInspected(object sender, AppRuleEventArgs e)
        {
            AppInspected?.Invoke(this, e);
        }

        private void OnIntruderProtectionAlert(object sender, IpRuleEventArgs e)
        {
            IntruderProtectionAlert?.Invoke(this, e);
        }
    }
}
