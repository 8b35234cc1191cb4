namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    using System.Collections.Generic;
    using Dalrotia.Functional;
    using Common.Interface.Services.SoftwareUpdater;
    using Common.Interface.Services.SoftwareUpdater.DataContracts;

    /// <summary>
    /// This interface returns the state of initiated updates.
    /// </summary>
    public interface IUpdateState
    {
        /// <summary>
        /// This method attempts to give a mayber of ids that is under update or have already been updated.
        /// </summary>
        Maybe<ProductIdentifier> Updating { get; }

        /// <summary>
        /// This method attempts to give a list of queued ids.
        /// </summary>
        IReadOnlyCollection<ProductIdentifier> Queued { get; }
    }
}
