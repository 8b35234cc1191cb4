/*
 * Coordinates scans, updates and status for the SDK: it reports whether it is busy, raises
 * StatusChanged, and returns the last scan result as a Maybe.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using System;
    using Dalrotia.Functional;
    using Common.Interface.Services.SoftwareUpdater.DataContracts;

    internal interface IOpswatCoordinator
    {
        event EventHandler<Status> StatusChanged;
        bool IsBusy { get; }

        bool InitiateScan(TimeSpan timeout);

        bool InitiateUpdate(ProductIdentifier product);

        Maybe<ScanResult> GetLastScanResult();

        Status GetStatus();
    }
}
