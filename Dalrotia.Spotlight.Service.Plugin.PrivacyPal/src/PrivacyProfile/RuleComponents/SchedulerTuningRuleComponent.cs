/*
 * Ties a tuning rule to a scheduled task named by Name and folder Path; its on/off values are the
 * strings "Enabled" and "Disabled", which are turned into the bool passed to the scheduler
 * backend, and the current state is reported back in the same two strings.
 */
using System;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile.RuleComponents
{
    /// <summary>
    /// RuleComponent of type Scheduler implementation.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class SchedulerTuningRuleComponent : TuningRuleComponent
    {
        private readonly ISchedulerBackend _backend;

        [ImportingConstructor]
        public SchedulerTuningRuleComponent(ISchedulerBackend backend)
        {
            _backend = backend;
        }

        // The parameterless constructor is needed for inheritance
        public SchedulerTuningRuleComponent()
        {
        }

        public override bool IsValid()
        {
            return _backend.TaskExists(Name, Path);
        }

        /// <summary>
        /// Only the path is checked here; an on/off value other than "Enabled" or "Disabled" throws
        /// ArgumentException from EnabledToBool later, when TurnOn or TurnOff reaches a task that
        /// exists.
        /// </summary>
        public override void Initialize(string[] ruleData)
        {
            if (string.IsNullOrEmpty(ruleData[(int)RulePart.Path]))
            {
                throw new ArgumentException($"Rule path is empty {ruleData[(int)RulePart.Path]}");
            }

            Path = ruleData[(int)RulePart.Path].Trim('\\');
            Name = ruleData[(int)RulePart.Name];
            OffValue = ruleData[(int)RulePart.OffValue];
            OnValue = ruleData[(int)RulePart.OnValue];
            Flags = ruleData[(int)RulePart.Flags];
        }

        /// <summary>
        /// A missing task, or a failed status query, reads as "Disabled".
        /// </summary>
        public override string GetCurrentValue()
        {
            bool enabled;
            if (!_backend.TaskExists(Name, Path) || !_backend.IsTaskEnabled(Name, Path, out enabled))
            {
                // retrieving value failed
                return Serialize(false);
            }

            return Serialize(enabled);
        }

        /// <summary>
        /// A missing task counts as success and nothing is created; otherwise the result is what
        /// EnableTask returns.
        /// </summary>
        public override bool TurnOn()
        {
            return !_backend.TaskExists(Name, Path) || _backend.EnableTask(Name, Path, Deserialize(OnValue).Equals(true));
        }

        public override bool TurnOff()
        {
            return !_backend.TaskExists(Name, Path) || _backend.EnableTask(Name, Path, Deserialize(OffValue).Equals(true));
        }

        /// <summary>
        /// The cast throws InvalidCastException for anything that is not a bool.
        /// </summary>
        private static string Serialize(object val)
        {
            return (bool)val ? "Enabled" : "Disabled";
        }

        private static object Deserialize(string val)
        {
            return EnabledToBool(val);
        }

        private static bool EnabledToBool(string str)
        {
            switch (str)
            {
                case "Enabled":
                    return true;
                case "Disabled":
                    return false;
                default:
                    throw new ArgumentException("Unsupported enable / disable type: \"" + str + "\"");
            }
        }
    }
}
