namespace Dalrotia.Spotlight.Common.Interface
{
    /// <summary>
    /// Hidden is 1, the non-default value.
    /// </summary>
    public enum ApplicationState
    {
        Normal = 0,
        Hidden = 1,
        Initializing = 2,
        Initialized = 3,
        RestartRequired = 4
    }
}
