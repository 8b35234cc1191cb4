/*
 * Delegate for cleaner state changes; it takes the same CleanerStatusEventArgs as the progress
 * delegate.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    public delegate void CleanerNewStateEventHandler(object sender, CleanerStatusEventArgs e);
}
