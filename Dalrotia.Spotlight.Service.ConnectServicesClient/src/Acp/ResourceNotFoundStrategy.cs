namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Acp
{
    /// <summary>
    /// Default answers not found at once; QueueUntilAvailable holds the request until the resource
    /// is registered.
    /// </summary>
    public enum ResourceNotFoundStrategy
    {
        Default,
        QueueUntilAvailable,
        // The name the older antivirus scheduler (039) asks for the default answer by.
        DefaultHandler = Default
    }
}
