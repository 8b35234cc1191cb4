/*
 * Flow runner strategy for an embedded browser that adds Started and Finishing events and a
 * Terminate operation.
 */
using System;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    public interface IEmbeddedBrowserStrategy : IFlowRunnerStrategy
    {
        event EventHandler<EmbeddedUpsellFlowStartedEventArgs> Started;
        event EventHandler Finishing;
        void Terminate();
    }
}
