namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    public enum ScanState
    {
        Idle,
        Scanning,
        Finished,
        Failed,
        /// <summary>
        /// Told apart from Failed so that a missing connection can be reported on its own.
        /// </summary>
        FailedNoInternetConnection
    }
}
