namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    public enum BootStoreItemState
    {
        Enabled = 0,
        Disabled = 1,
        Delayed = 2,
        Manual = 3,
        Removed = 4
    }
}
