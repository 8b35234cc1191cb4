namespace Dalrotia.Spotlight.Common.Interface.Management
{
    /// <summary>
    /// Marker of a service whose life the service host manages; the start, stop, suspend and resume
    /// interfaces add the calls it takes part in.
    /// </summary>
    public interface IManagedService
    {
    }
}
