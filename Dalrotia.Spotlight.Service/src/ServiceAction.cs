namespace Dalrotia.Spotlight.Service
{
    /// <summary>
    /// The install-style actions given as the service's first argument ("/install"...).
    /// </summary>
    public enum ServiceAction
    {
        Unsupported,
        Install,
        Uninstall,
        Start,
        Stop,
        EnableRecoveryOptions,
        DisableRecoveryOptions
    }
}
