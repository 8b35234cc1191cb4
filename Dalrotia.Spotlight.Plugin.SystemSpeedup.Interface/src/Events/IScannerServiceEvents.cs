/*
 * Scanner events for progress and for state changes, both carrying ScannerProgressEventArgs.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    public interface IScannerServiceEvents
    {
        event ScannerProgressEventHandler ProgressChanged;
        event ScannerNewStateEventHandler NewState;
    }
}
