/*
 * Delegate for scanner progress updates, carrying ScannerProgressEventArgs.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    public delegate void ScannerProgressEventHandler(object sender, ScannerProgressEventArgs e);
}
