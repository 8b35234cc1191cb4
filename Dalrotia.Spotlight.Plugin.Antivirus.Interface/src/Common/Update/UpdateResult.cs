namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Update
{
    /// <summary>
    /// Distinct from the Updater UpdateResult enum of the same name, whose numbers differ from 2
    /// on.
    /// </summary>
    public enum UpdateResult
    {
        Success = 0,
        SuccessReloadNeeded = 1,
        DownloadError = 2,
        UpdateAlreadyRunning = 3,
        EndpointProtectionServiceBusy = 4,
        InternalError = 5,
        NoSpaceOnDevice = 6,
        EngineVdfDownloadError = 7,
        EngineVdfInternalError = 8,
        UpdateBackupError = 9,
        // The service's names for the engine's reload after an update and its failed download.
        RestartRequired = SuccessReloadNeeded,
        InterruptedByNetwork = DownloadError
    }
}
