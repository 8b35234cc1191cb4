/*
 * Supplies the current IUpdateState, which reports the product being updated and the queued ones.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    using Common.Interface.Services.SoftwareUpdater;
    using Common.Interface.Services.SoftwareUpdater.DataContracts;
    using Dalrotia.Functional;

    using static Dalrotia.Functional.Maybe;

    public interface IUpdateStateProvider
    {
        IUpdateState GetCurrentState();
    }
}
