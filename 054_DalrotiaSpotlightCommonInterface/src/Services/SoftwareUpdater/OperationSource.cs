namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    /// <summary>
    /// Unknown is 0, so an unset source reads as Unknown.
    /// </summary>
    public enum OperationSource
    {
        Unknown,
        Ui,
        BackgroundTask,
        ScannerResolver
    }
}
