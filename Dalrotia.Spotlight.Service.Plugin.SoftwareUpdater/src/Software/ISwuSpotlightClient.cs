namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    using System;
    using Dalrotia.Functional;
    using Common.Interface.Response;
    using Common.Interface.Services.SoftwareUpdater.DataContracts;

    /// <summary>
    /// This is an interface to SoftwareUpdater action methods.
    /// This interface provides methods to get status of Software Updater, to update a particular application and to initiate the scan.
    /// It also provides <see cref="StatusChanged"/> event to notify the status changes.
    /// </summary>
    public interface ISwuSpotlightClient : IDisposable
    {
        /// <summary>
        /// This is an event triggered when the status is changed.
        /// </summary>
        event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// This is an event triggered when update is performed.
        /// </summary>
        event EventHandler<DateTimeOffset> LastUpdateAttemptTimestampChanged;

        /// <summary>
        /// Get Sdk version of OPSWAT.
        /// </summary>
        /// <returns>A <see cref="Maybe{T}"/> object holding with <see cref="SdkVersion"/> in case of success and <see cref="Maybe.Nothing{T}"/> in case of failure.</returns>
        Maybe<SdkVersion> GetSdkVersion();

        /// <summary>
        /// This method attempts to initiate the scan. 
        /// </summary>
        /// <param name="timeout"><see cref="TimeSpan"/> a specified time to wait before starting the scan.</param>
        /// <returns>A <see cref="Maybe{T}"/> object which either contains true or false in case of success <see cref="Maybe.Nothing{T}"/>, in case of failure.</returns>
        Maybe<bool> InitiateScan(TimeSpan timeout);

        /// <summary>
        /// This method attempts to initiate update for a particular application.
        /// </summary>
        /// <param name="product"><see cref="ProductIdentifier"/> Product information based on which update is initiated.</param>
        /// <returns>A <see cref="Maybe{T}"/> object which either contains true or false in case of success <see cref="Maybe.Nothing{T}"/>, in case of failure.</returns>
        Maybe<bool> InitiateUpdate(ProductIdentifier product);

        /// <summary>
        /// This method attempts to give the last result of the scan.
        /// </summary>
        /// <returns>A <see cref="Maybe{T}"/> of <see cref="ScanResult"/> in case of success and <see cref="Maybe.Nothing{T}"/> in case of failure.</returns>
        Maybe<ScanResult> GetLastScanResult();

        /// <summary>
        /// This method attempts to give the current status.
        /// </summary>
        /// <returns>A <see cref="Maybe{T}"/> of <see cref="Status"/> in case of success and <see cref="Maybe.Nothing{T}"/> in case of failure.</returns>
        Maybe<Status> GetStatus();

        /// <summary>
        /// This method attempts to give last update attempt time stamp.
        /// </summary>
        /// <returns>A <see cref="Maybe{T}"/> of <see cref="DateTimeOffset"/> in case of success and <see cref="Maybe.Nothing{T}"/> in case of failure.</returns>
        Maybe<DateTimeOffset> GetLastUpdateAttemptTimestamp();
    }
}
