/*
 * Declares creation of an updater process for a given run mode.
 */
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.Service.Core.ProductUpdate
{
    public interface IProductUpdaterProcessFactory
    {
        IProcess CreateProcess(UpdaterRunMode runMode);
    }
}
