/*
 * Selects which side of a binding a periodic update refreshes: target or source.
 */
namespace Dalrotia.Spotlight.UI.Common.Behaviors
{
    public enum PeriodicBindingUpdateMode
    {
        UpdateTarget,
        UpdateSource,
    }
}
