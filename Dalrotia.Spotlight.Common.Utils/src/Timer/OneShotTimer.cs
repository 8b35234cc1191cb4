/*
 * Raises Elapsed once per Start because autoReset is false, so Start must be called again for
 * another tick.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    [ExportEx(typeof(Interface.Timer.IOneShotTimer))]
    [TransientReuse]
    public class OneShotTimer : SystemTimersBasedTimer, Interface.Timer.IOneShotTimer
    {
        public OneShotTimer()
            : base(autoReset: false)
        {
        }
    }
}
