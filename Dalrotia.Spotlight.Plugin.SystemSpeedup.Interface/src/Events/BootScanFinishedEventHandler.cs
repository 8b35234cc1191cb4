/*
 * Delegate for the end of a boot scan, reporting only whether it was cancelled.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    public delegate void BootScanFinishedEventHandler(bool cancelled);
}
