using System;
using System.ComponentModel.Composition;
using System.ServiceProcess;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using Microsoft.Win32;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile.RuleComponents
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class ServiceTuningRuleComponent : TuningRuleComponent
    {
        private const string RegistryKeyServices = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services";

        private readonly IRegistry _registry;
        private readonly IServicesBackend _servicesBackend;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ServiceTuningRuleComponent>(Common.Utils.Logging.Component.Service);

        [ImportingConstructor]
        public ServiceTuningRuleComponent(IServicesBackend serviceBackend, IRegistry registry)
        {
            _servicesBackend = serviceBackend;
            _registry = registry;
        }

        // The parameterless constructor is needed for inheritance
        public ServiceTuningRuleComponent()
        {
        }

        /// <summary>
        /// A service rule ignores the path fields. Field 5 is the service name and fields 6 and 7
        /// are ServiceStartMode names.
        /// </summary>
        public override void Initialize(string[] ruleData)
        {
            Name = ruleData[(int)RulePart.Name];
            OffValue = ruleData[(int)RulePart.OffValue];
            OnValue = ruleData[(int)RulePart.OnValue];
            Flags = ruleData[(int)RulePart.Flags];
        }

        public override bool IsValid()
        {
            var exists = _servicesBackend.Exists(Name);

            return exists.Match( some => some, () => false);
        }

        public override string GetCurrentValue()
        {
            ServiceStartMode mode;

            // If the start mode cannot be read, the service is reported as Disabled.
            return Serialize(_servicesBackend.GetServiceStartMode(Name, out mode) ? mode : ServiceStartMode.Disabled);
        }

        public override bool TurnOn()
        {
            return ChangeService(Name, (ServiceStartMode)Deserialize(OnValue));
        }

        public override bool TurnOff()
        {
            return ChangeService(Name, (ServiceStartMode)Deserialize(OffValue));
        }

        private static string Serialize(object val)
        {
            return val.ToString();
        }

        private static object Deserialize(string val)
        {
            // Enum.Parse is case-sensitive here, so the rule text must match a ServiceStartMode
            // name exactly, such as "Disabled".
            return (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), val);
        }

        private bool ChangeService(string serviceName, ServiceStartMode newMode)
        {
            // turn off / set start mode
            if (!SetServiceStartMode(serviceName, newMode))
            {
                return false;
            }

            //Start or stop the service right away to match the new start mode.
            switch (newMode)
            {
                case ServiceStartMode.Automatic:
                    _servicesBackend.StartService(serviceName);
                    break;
                case ServiceStartMode.Disabled:
                    _servicesBackend.StopService(serviceName);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Sets the startup mode for the service <paramref name="serviceName" />. If the
        /// service is protected by shadow copies, it affects also the shadow copy.
        /// If the service is not shadow copy protected, it tries the SCM first. Otherwise or on failure it manipulates the registry values.
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="startMode">Start mode</param>
        /// <returns>Returns true on success, otherwise false.</returns>
        private bool SetServiceStartMode(string serviceName, ServiceStartMode startMode)
        {            
            // If the service is NOT shadow copy protected, then we can use the API to change start mode
            if (!IsShadowCopyProtected(serviceName))
            {
                // If the SCM call fails, execution falls through to the registry write below.
                if (_servicesBackend.SetServiceStartMode(serviceName, startMode))
                {
                    return true;
                }
            }
            else
            {
                _logger.Information("Service {ServiceName} is shadow copy protected, suffix = {ShadowSuffix}", serviceName, _servicesBackend.ShadowSuffix);
            }

            // Fall back to the registry
            var path = System.IO.Path.Combine(RegistryKeyServices, serviceName);

            // The registry write always happens on this path, both when the service is shadow
            // protected and when the SCM call has failed.
            bool success = _registry.SetValue(path, "Start", (int)startMode, RegistryValueKind.DWord);

            // The suffix is appended even when it is empty. The path then names the service key
            // itself, which receives the same value a second time.
            path += _servicesBackend.ShadowSuffix;

            // Set also the shadow copy entry if it exists
            if (_registry.ContainsKey(string.Empty, path))
            {
                // This is short-circuited, so the shadow key is not written when the main write
                // failed.
                success = success && _registry.SetValue(path, "Start", (int)startMode, RegistryValueKind.DWord);
            }

            return success;
        }

        private bool IsShadowCopyProtected(string serviceName)
        {
            // Check if the underlying system supports shadow copy protection
            if (string.IsNullOrEmpty(_servicesBackend.ShadowSuffix))
            {
                return false;
            }

            var shadowPath = System.IO.Path.Combine(RegistryKeyServices, serviceName + _servicesBackend.ShadowSuffix);

            return _registry.ContainsKey(string.Empty, shadowPath);
        }
    }
}
