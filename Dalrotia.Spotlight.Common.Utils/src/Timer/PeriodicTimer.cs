/*
 * Keeps raising Elapsed at the set interval after Start until Stop is called, because autoReset is
 * true.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    [ExportEx(typeof(Interface.Timer.IPeriodicTimer))]
    [TransientReuse]
    public class PeriodicTimer : SystemTimersBasedTimer, Interface.Timer.IPeriodicTimer
    {
        public PeriodicTimer()
            : base(autoReset: true)
        {
        }
    }
}
