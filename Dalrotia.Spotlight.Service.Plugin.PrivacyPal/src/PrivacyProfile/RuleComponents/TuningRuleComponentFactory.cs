/*
 * Builds a tuning rule component for one rule row: it picks the implementation from the Location
 * column, resolves it from the container and initializes it with that same row.
 */
using Dalrotia.Spotlight.Common.Utils.Container;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile.RuleComponents
{
    [ExportEx(typeof(ITuningRuleComponentFactory), IfAlreadyExported.AppendNotKeyed)]
    public class TuningRuleComponentFactory : ITuningRuleComponentFactory
    {
        private readonly IContainerWrapper _container;

        public TuningRuleComponentFactory(IContainerWrapper container)
        {
            _container = container;
        }

        public TuningRuleComponent Create(string[] ruleData)
        {
            TuningRuleComponent component;
            // Any Location other than SERVICE or SCHEDULER goes to the registry component, whose
            // Initialize throws unless Location is HKLM or HKCU.
            switch (ruleData[(int)RulePart.Location])
            {
                case "SERVICE":
                    component = _container.Resolve<ServiceTuningRuleComponent>();
                    break;
                case "SCHEDULER":
                    component = _container.Resolve<SchedulerTuningRuleComponent>();
                    break;
                default:
                    component = _container.Resolve<RegistryTuningRuleComponent>();
                    break;
            }

            component.Initialize(ruleData);
            return component;
        }
    }
}
