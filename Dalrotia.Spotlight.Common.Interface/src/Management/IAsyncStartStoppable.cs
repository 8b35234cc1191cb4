namespace Dalrotia.Spotlight.Common.Interface.Management
{
    /// <summary>
    /// A managed service started and stopped asynchronously by the service host.
    /// </summary>
    public interface IAsyncStartStoppable : IAsyncStartable, IAsyncStoppable
    {
    }
}
