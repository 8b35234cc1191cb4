/*
 * Rig snapshot with the same identity fields as RigInfo but no wallet, plus hash rate, shares per
 * second and a sequence of performance samples.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct RigStats
    {
        public RigId Id { get; set; }
        public string RigName { get; set; }
        public bool IsMining { get; set; }
        public string GpuName { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime RegistrationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public double HashRate { get; set; }
        public double SharesPerSecond { get; set; }
        public IEnumerable<double> PerformanceSamples { get; set; }
    }
}
