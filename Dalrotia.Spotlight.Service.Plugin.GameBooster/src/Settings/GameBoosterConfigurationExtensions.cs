/*
 * Turns the three boolean optimisation flags of a configuration into target names, yielding
 * power_plan, user_processes and system_processes in that fixed order for each flag that is set.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings
{
    internal static class GameBoosterConfigurationExtensions
    {
        /// <summary>
        /// A lazy iterator: Settings is read only when the sequence is enumerated, so a null
        /// Settings fails at that point. All three flags false yields an empty sequence.
        /// </summary>
        internal static IEnumerable<string> GetOptimizationTargets(this GameBoosterConfiguration configuration)
        {
            if (configuration.Settings.OptimizePowerPlan)
            {
                yield return GameBoosterGameOptimizationTargets.power_plan.ToString();
            }

            if (configuration.Settings.RestrictUserProcesses)
            {
                yield return GameBoosterGameOptimizationTargets.user_processes.ToString();
            }

            if (configuration.Settings.RestrictSystemProcesses)
            {
                yield return GameBoosterGameOptimizationTargets.system_processes.ToString();
            }
        }
    }
}
