/*
 * Contract with a single operation that restarts the system.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface ISystemRestartService
    {
        void Restart();
    }
}
