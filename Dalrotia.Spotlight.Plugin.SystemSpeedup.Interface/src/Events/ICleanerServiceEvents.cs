/*
 * Cleaner events for progress and for state changes, both carrying CleanerStatusEventArgs.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    public interface ICleanerServiceEvents
    {
        event CleanerProgressEventHandler ProgressChanged;
        event CleanerNewStateEventHandler NewState;
    }
}
