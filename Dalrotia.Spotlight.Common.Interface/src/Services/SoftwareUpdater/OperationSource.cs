/*
 * Aliases share values: Unknown is 0; Ui, User and UI are 1; BackgroundTask, App, Background and
 * AutoScheduled are 2; ScannerResolver and Api are 3; AutoUserRequest is 4.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    public enum OperationSource
    {
        Unknown,
        Ui,
        User = Ui,
        UI = Ui,
        BackgroundTask,
        App = BackgroundTask,
        Background = BackgroundTask,
        AutoScheduled = BackgroundTask,
        ScannerResolver,
        Api = ScannerResolver,
        AutoUserRequest
    }
}
