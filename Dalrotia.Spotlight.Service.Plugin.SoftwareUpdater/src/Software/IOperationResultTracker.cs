namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    using Common.Interface.Services.SoftwareUpdater;
    using Common.Interface.Services.SoftwareUpdater.DataContracts;

    /// <summary>
    /// Interface to track results of operations performed against software updater. This interface reports the results to Os analytics in the backend.
    /// </summary>
    internal interface IOperationResultTracker
    {
        /// <summary>
        /// Indicates that the scan is finished. 
        /// <param name="result">This is a result object of type <see cref="ScanResult"/>.</param>
        /// <param name="source">This contains information about who initiated the scan.</param>
        /// </summary>
        void ScanFinished(ScanResult result, OperationSource source);

        /// <summary>
        /// This indicates that the update is finished.
        /// <param name="result">This is a result object of type <see cref="UpdateResult"/>.</param>
        /// <param name="product">This is an instance of type <see cref="ExtendedProduct"/>.</param>
        /// <param name="source">This contains information about who initiated update for a specific product.</param>
        /// </summary>
        void UpdateFinished(UpdateResult result, ExtendedProduct product, OperationSource source);
    }
}
