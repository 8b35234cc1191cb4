/*
 * Delegate for cleaner progress, with the same signature as the delegate for state changes.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    public delegate void CleanerProgressEventHandler(object sender, CleanerStatusEventArgs e);
}
