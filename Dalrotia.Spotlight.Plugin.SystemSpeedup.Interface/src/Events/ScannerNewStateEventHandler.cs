/*
 * Delegate for scanner state changes; it reuses the scanner progress event arguments.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    public delegate void ScannerNewStateEventHandler(object sender, ScannerProgressEventArgs e);
}
