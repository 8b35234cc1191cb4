/*
 * Telemetry arguments for a protection module state change: what triggered it, which module, the
 * outcome, the new value and a timeframe string, using types from the settings namespace.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Settings;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryProtectionModulesArgs : DefaultArgs
    {
        public ProtectionModuleSource Source { get; set; }
        public ProtectionModuleType Module { get; set; }
        public ProtectionModuleStateChangeResult Result { get; set; }
        public ProtectionModuleValue Value { get; set; }
        public string Timeframe { get; set; }
    }
}
