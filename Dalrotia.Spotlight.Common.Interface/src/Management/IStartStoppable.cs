namespace Dalrotia.Spotlight.Common.Interface.Management
{
    /// <summary>
    /// A managed service started and stopped synchronously by the service host.
    /// </summary>
    public interface IStartStoppable : IStartable, IStoppable
    {
    }
}
