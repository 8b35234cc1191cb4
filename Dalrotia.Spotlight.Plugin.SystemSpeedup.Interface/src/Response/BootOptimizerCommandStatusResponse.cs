/*
 * Reports the boot optimizer's current stage and its progress, which is held as a float rather
 * than the double used elsewhere.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class BootOptimizerCommandStatusResponse : DefaultResponse
    {
        public BootOptimizationStage Stage { get; set; }
        public float Progress { get; set; }
    }
}
