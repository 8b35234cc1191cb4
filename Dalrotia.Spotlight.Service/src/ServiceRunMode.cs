namespace Dalrotia.Spotlight.Service
{
    /// <summary>
    /// How the service process runs: under the service control manager, or in a console.
    /// </summary>
    internal enum ServiceRunMode
    {
        Service,
        Console
    }
}
