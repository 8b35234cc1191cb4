/*
 * Delegate for the end of a boot apply, reporting whether it optimized and whether it was
 * cancelled.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    public delegate void BootApplyFinishedEventHandler(bool optimized, bool cancelled);
}
